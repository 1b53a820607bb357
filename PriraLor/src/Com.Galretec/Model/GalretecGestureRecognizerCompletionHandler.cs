using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Com.Galretec.Model
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.galretec.model']/interface[@name='GalretecGestureRecognizerCompletionHandler']"
	[global::Android.Runtime.Register ("com/galretec/model/GalretecGestureRecognizerCompletionHandler", "", "Com.Galretec.Model.IGalretecGestureRecognizerCompletionHandlerInvoker")]
	public interface IGalretecGestureRecognizerCompletionHandler : IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.model']/interface[@name='GalretecGestureRecognizerCompletionHandler']/method[@name='doAction' and count(parameter)=0]"
		[global::Android.Runtime.Register ("doAction", "()V", "GetDoActionHandler:Com.Galretec.Model.IGalretecGestureRecognizerCompletionHandlerInvoker, PriraLor")]
		void DoAction ();

	}
}
