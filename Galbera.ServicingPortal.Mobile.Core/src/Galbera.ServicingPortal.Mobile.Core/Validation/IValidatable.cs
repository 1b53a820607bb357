/*
 * Declares a validatable value of type T that holds rule and error lists and a settable validity
 * flag, and raises change notifications.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Galbera.ServicingPortal.Mobile.Core.Validation
{
    public interface IValidatable<T> : INotifyPropertyChanged
    {
        List<IValidationRule<T>> Validations { get; }

        List<string> Errors { get; set; }

        bool Validate();

        bool IsValid { get; set; }
    }
}
