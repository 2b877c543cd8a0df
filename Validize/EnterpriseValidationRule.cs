/*
 * Adapts Enterprise Library validation to a WPF ValidationRule, with the rule acting as its own
 * integration proxy. Validate stores the incoming value, asks ValidationIntegrationHelper for a
 * validator built from SourceTypeName, PropertyName, RulesetName and SpecificationSource, and
 * validates the rule object itself. The validator reads values through
 * PropertyMappedValidatorValueAccess, which calls back into GetValue here. The stored value is
 * handed out again by GetRawValue. Failed results are joined into one bulleted message.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Integration;

namespace Validize {
	public class EnterpriseValidationRule : ValidationRule, IValidationIntegrationProxy {
		#region public members 
		public EnterpriseValidationRule() {
		}

		public override System.Windows.Controls.ValidationResult Validate(object value, CultureInfo cultureInfo) {
			// This must be stored before the validator runs, because GetRawValue returns this
			// field as the value being checked.
			this.value = value;
			var validator = new ValidationIntegrationHelper(this).GetValidator();
			// When no validator is produced, the value counts as valid with no error content.
			if (validator != null) {
				var results = validator.Validate(this);
				// format error content message with bullets
				var content = FormatErrorMessage(results);
				return new System.Windows.Controls.ValidationResult(results.IsValid, content);
			}
			// no validator
			return new System.Windows.Controls.ValidationResult(true, null);
		}

		/// <summary>
		/// A valid result gives an empty string. Otherwise each result becomes "• message", with
		/// newlines only between entries, so "A" and "B" give "• A", a newline, then "• B", with no
		/// trailing newline.
		/// </summary>
		internal static string FormatErrorMessage(ValidationResults results) {
			var messageBuilder = new StringBuilder();
			if (!results.IsValid) {
				bool sawSome = false;
				foreach (Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult validationResult in results) {
					if (sawSome) {
						messageBuilder.Append(Environment.NewLine);
					} else {
						sawSome = true;
					}

					messageBuilder.Append('•');
					messageBuilder.Append(' ');
					messageBuilder.Append(validationResult.Message);
				}
			}
			return messageBuilder.ToString();
		}

		/// <summary>
		/// Called by PropertyMappedValidatorValueAccess only when its property name equals
		/// PropertyName.
		/// </summary>
		internal bool GetValue(out object value, out string valueAccessFailureMessage) {
			var helper = new ValidationIntegrationHelper(this);
			return helper.GetValue(out value, out valueAccessFailureMessage);
		}

		#region public properties

		public string SourceTypeName {
			get { return sourceTypeName; }
			set { sourceTypeName = value; }
		}

		public string PropertyName {
			get { return propertyName; }
			set { propertyName = value; }
		}

		[DefaultValue("")]
		public string RulesetName {
			get {
				// Null is reported as empty, so the proxy's Ruleset is never null.
				if (rulesetName == null) {
					return string.Empty;
				}
				return rulesetName;
			}
			set {
				rulesetName = value;
			}
		}

		[DefaultValue(ValidationSpecificationSource.Both)]
		public ValidationSpecificationSource SpecificationSource {
			get { return specificationSource; }
			set { specificationSource = value; }
		}
		#endregion
		#region events
		/// <summary>
		/// Any subscriber makes ProvidesCustomValueConversion true and receives each conversion
		/// request.
		/// </summary>
		public event EventHandler<ValueConvertEventArgs> ValueConvert;
		#endregion
		#endregion

		#region IValidationIntegrationProxy Members 
		object IValidationIntegrationProxy.GetRawValue() {
			return this.value;
		}

		MemberValueAccessBuilder IValidationIntegrationProxy.GetMemberValueAccessBuilder() {
			// With this builder, field and method members throw NotSupportedException, and each
			// property maps back to this rule's value.
			return new PropertyMappedValidatorValueAccessBuilder();
		}

		void IValidationIntegrationProxy.PerformCustomValueConversion(ValueConvertEventArgs e) {
			if (this.ValueConvert != null) {
				this.ValueConvert(this, e);
			}
		}

		bool IValidationIntegrationProxy.ProvidesCustomValueConversion {
			get { return this.ValueConvert != null; }
		}

		string IValidationIntegrationProxy.Ruleset {
			get { return this.RulesetName; }
		}

		ValidationSpecificationSource IValidationIntegrationProxy.SpecificationSource {
			get { return this.SpecificationSource; }
		}

		string IValidationIntegrationProxy.ValidatedPropertyName {
			get { return this.PropertyName; }
		}

		Type IValidationIntegrationProxy.ValidatedType {
			get {
				// The type is resolved again on every read. Type.GetType without an
				// assembly-qualified name finds only types in the calling assembly or mscorlib,
				// which is why Validizor passes AssemblyQualifiedName.
				if (string.IsNullOrEmpty(this.sourceTypeName)) {
					throw new InvalidOperationException("The source type name cannot be null.");
				}
				var type = Type.GetType(this.SourceTypeName, false, false);
				if (type == null) {
					throw new InvalidOperationException(
						string.Format(CultureInfo.CurrentUICulture, "The source type could not be found for name \"{0}\".", this.sourceTypeName));
				}
				return type;
			}
		}
		#endregion

		#region private varibles
		protected object value = null;
		private string sourceTypeName = null;
		private string propertyName = null;
		private string rulesetName = null; // no ruleset ( no filter )
		private ValidationSpecificationSource specificationSource = ValidationSpecificationSource.Both;
		#endregion
	}
}
