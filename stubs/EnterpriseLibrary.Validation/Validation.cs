// Stand-in for Enterprise Library's Validation Application Block (namespaces
// Microsoft.Practices.EnterpriseLibrary.Validation and .Validators), which no registry here serves.
// It holds only the members that the notifications library uses, written from its callers.
using System;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// Checks the validator attributes on the public instance properties of T.
    /// </summary>
    public static class Validation
    {
        /// <summary>
        /// A null target is invalid. Otherwise every rule on every public instance property of T,
        /// inherited ones included, must hold.
        /// </summary>
        public static ValidationResults Validate<T>(T target)
        {
            ValidationResults results = new ValidationResults();
            if (target == null)
            {
                results.failed = true;
                return results;
            }
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                foreach (ValidatorAttribute rule in property.GetCustomAttributes(typeof(ValidatorAttribute), true))
                    if (!rule.IsValid(property.GetValue(target, null)))
                        results.failed = true;
            return results;
        }
    }

    public class ValidationResults
    {
        internal bool failed;

        public bool IsValid
        {
            get { return !this.failed; }
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    public enum DateTimeUnit
    {
        Day
    }

    public enum CompositionType
    {
        And
    }

    /// <summary>
    /// Base of the rule attributes that Validation.Validate checks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public abstract class ValidatorAttribute : Attribute
    {
        public string MessageTemplate { get; set; }
        public string Tag { get; set; }

        internal abstract bool IsValid(object value);
    }

    /// <summary>
    /// Holds for a string whose length lies between the bounds, both included. Null fails.
    /// </summary>
    public sealed class StringLengthValidatorAttribute : ValidatorAttribute
    {
        private readonly int lowerBound;
        private readonly int upperBound;

        public StringLengthValidatorAttribute(int lowerBound, int upperBound)
        {
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;
        }

        internal override bool IsValid(object value)
        {
            string text = value as string;
            return text != null && text.Length >= this.lowerBound && text.Length <= this.upperBound;
        }
    }

    public sealed class NotNullValidatorAttribute : ValidatorAttribute
    {
        internal override bool IsValid(object value)
        {
            return value != null;
        }
    }

    /// <summary>
    /// Holds for a date from now plus the lower bound to now plus the upper bound.
    /// </summary>
    public sealed class RelativeDateTimeValidatorAttribute : ValidatorAttribute
    {
        private readonly int lowerBound;
        private readonly int upperBound;

        public RelativeDateTimeValidatorAttribute(int lowerBound, DateTimeUnit lowerUnit, int upperBound, DateTimeUnit upperUnit)
        {
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;
        }

        internal override bool IsValid(object value)
        {
            DateTime now = DateTime.Now;
            DateTime date = (DateTime)value;
            return date >= now.AddDays(this.lowerBound) && date <= now.AddDays(this.upperBound);
        }
    }

    /// <summary>
    /// With CompositionType.And, all of the property's rules must hold, as Validate checks them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ValidatorCompositionAttribute : Attribute
    {
        public ValidatorCompositionAttribute(CompositionType compositionType)
        {
        }
    }
}
