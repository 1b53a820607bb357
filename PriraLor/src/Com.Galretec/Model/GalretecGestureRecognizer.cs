using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Com.Galretec.Model
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.galretec.model']/interface[@name='GalretecGestureRecognizer']"
	[global::Android.Runtime.Register ("com/galretec/model/GalretecGestureRecognizer", "", "Com.Galretec.Model.IGalretecGestureRecognizerInvoker")]
	public interface IGalretecGestureRecognizer : IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.model']/interface[@name='GalretecGestureRecognizer']/method[@name='process' and count(parameter)=1 and parameter[1][@type='android.view.MotionEvent']]"
		[global::Android.Runtime.Register ("process", "(Landroid/view/MotionEvent;)V", "GetProcess_Landroid_view_MotionEvent_Handler:Com.Galretec.Model.IGalretecGestureRecognizerInvoker, PriraLor")]
		void Process (global::Android.Views.MotionEvent p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.model']/interface[@name='GalretecGestureRecognizer']/method[@name='reset' and count(parameter)=0]"
		[global::Android.Runtime.Register ("reset", "()V", "GetResetHandler:Com.Galretec.Model.IGalretecGestureRecognizerInvoker, PriraLor")]
		void Reset ();

	}
}
