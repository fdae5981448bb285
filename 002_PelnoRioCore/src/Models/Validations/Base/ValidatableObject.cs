/*
 * Wraps a value with a list of rules and exposes the errors and validity that Validate computes,
 * raising change notifications for bindings. Rules run only when Validate is called, not when
 * Value changes, so IsValid stays true until the first call.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmCross.ViewModels;

namespace PelnoRio.Core.Models.Validations.Base
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class ValidatableObject<T> : MvxNotifyPropertyChanged, IValidity
    {
        List<string> _errors;
        T _value;
        bool _isValid;

        public ValidatableObject() {
            _isValid = true;
            _errors = new List<string>();
            Validations = new List<IValidationRule<T>>();
        }

        public List<IValidationRule<T>> Validations { get; }

        public List<string> Errors {
            get => _errors;
            set => SetProperty(ref _errors, value);
        }

        public T Value {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public bool IsValid {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        public bool Validate() {
            // Clearing first empties the list that earlier readers hold before a new list replaces
            // it. Each failing rule then adds its message in rule order, and with no rules the
            // object is valid.
            Errors.Clear();
            
            var errors = Validations.Where(v => !v.Check(Value))
                                    .Select(v => v.ValidationMessage);

            Errors = errors.ToList();
            IsValid = !Errors.Any();

            return IsValid;
        }
    }
}
