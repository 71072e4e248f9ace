using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Norrelix.Mvvm.ViewModel
{
    public enum NorrelixBindingMode
    {
        TwoWay
    }

    /// <summary>
    /// A value the user edits, with its label, tooltip and validation.
    /// </summary>
    public class VmInput<T> : INotifyPropertyChanged
    {
        private readonly IEnumerable<Func<T, string>> _validations;
        private T _val;
        private string _toolTip;
        private object _source;
        private PropertyInfo _sourceProperty;

        /// <param name="isValid">True for a valid value.</param>
        /// <param name="errorText">Shown while the value is not valid.</param>
        public VmInput(string label, Func<T, bool> isValid, string errorText = null)
            : this(label, new Func<T, string>[] { v => isValid(v) ? string.Empty : errorText ?? string.Empty }, errorText)
        {
        }

        /// <param name="validations">Each returns an empty string for a valid value, else its error.</param>
        /// <param name="errorText">Not used: the validations give the error texts.</param>
        public VmInput(string label, IEnumerable<Func<T, string>> validations, string errorText = null)
        {
            Label = label;
            _validations = validations;
            Validate();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Label { get; }

        public string ToolTip
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;
                OnPropertyChanged();
            }
        }

        public bool IsValid { get; private set; }

        /// <summary>
        /// The first error of the current value; empty while it is valid.
        /// </summary>
        public string ErrorText { get; private set; }

        public T Val
        {
            get { return _val; }
            set
            {
                _val = value;
                _sourceProperty?.SetValue(_source, value);
                Validate();
                OnPropertyChanged();
                VmCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Takes the value of the source's property and writes every later change back to it.
        /// </summary>
        public void SetBinding(object source, string propertyName, NorrelixBindingMode mode)
        {
            var property = source.GetType().GetProperty(propertyName);
            _source = source;
            _sourceProperty = null;
            Val = (T)property.GetValue(source);
            _sourceProperty = property;
        }

        private void Validate()
        {
            var error = _validations.Select(validation => validation(_val)).FirstOrDefault(e => !string.IsNullOrEmpty(e));
            IsValid = error == null;
            ErrorText = IsValid ? string.Empty : error;
            OnPropertyChanged(nameof(IsValid));
            OnPropertyChanged(nameof(ErrorText));
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class VmInput : VmInput<string>
    {
        public VmInput(string label, Func<string, bool> isValid, string errorText = null)
            : base(label, isValid, errorText)
        {
        }
    }
}
