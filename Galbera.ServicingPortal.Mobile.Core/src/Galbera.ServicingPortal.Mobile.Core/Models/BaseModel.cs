/*
 * Shared base for bindable models, adding nothing to Prism's BindableBase change notification.
 */
using Prism.Mvvm;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class BaseModel:BindableBase
    {
        
    }
}
