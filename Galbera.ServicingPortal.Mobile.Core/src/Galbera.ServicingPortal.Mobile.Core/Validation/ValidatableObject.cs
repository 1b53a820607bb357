/*
 * Wraps a value together with its validation rules and the error messages from its last check, and
 * raises change notifications for data binding. Setting Value can reset IsValid to true without
 * running any rules. Validate runs every rule against the current value, stores the failing
 * messages and updates IsValid.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Galbera.ServicingPortal.Mobile.Core.Validation
{
    public class ValidatableObject<T> : IValidatable<T>, INotifyPropertyChanged
    {
        private T _value;

        public List<IValidationRule<T>> Validations { get; } = new List<IValidationRule<T>>();
        public List<string> Errors { get; set; } = new List<string>();
        public bool CleanOnChange { get; set; } = true;
        public bool IsValid { get; set; } = true;

        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                // With CleanOnChange on, any edit clears the invalid state until Validate runs
                // again, but Errors keeps its old messages until then.
                if (CleanOnChange)
                    IsValid = true;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsValid));
            }
        }
        public virtual bool Validate()
        {
            Errors.Clear();

            // Each failing rule adds its own message, so a value that fails two rules gets two
            // entries in Errors.
            IEnumerable<string> errors = Validations.Where(v => !v.Check(Value)).Select(v => v.ValidationMessage);
            Errors = errors.ToList();

            IsValid = !Errors.Any();
            OnPropertyChanged(nameof(Errors));
            OnPropertyChanged(nameof(IsValid));
            return this.IsValid;
        }

        public override string ToString()
        {
            return $"{Value}";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
