using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Microsoft.Practices.EnterpriseLibrary.Validation.Integration;
using Validize.Properties;

namespace Validize {
	public partial class Validizor : UserControl, INotifyPropertyChanged {
		#region private variables

		/// <summary>
		/// Every change of the bound value revalidates through OnSourceChanged. The owner of the
		/// bound property is tracked separately through OwnerObject.
		/// </summary>
		public static readonly DependencyProperty SourceProperty = DependencyProperty.RegisterAttached("Source",
																												typeof(object),
																												typeof(Validizor),
																												new FrameworkPropertyMetadata(null, OnSourceChanged));

		public static readonly DependencyProperty SourceOverrideProperty = DependencyProperty.Register("SourceOverride",
																												typeof(SourceOverrideType),
																												typeof(Validizor),
																												new FrameworkPropertyMetadata(null, OnSourceOverrideChanged));

		/// <summary>
		/// Private. It is bound in Loaded to the Source binding's path without its last segment, so
		/// replacing the owner object revalidates even when the bound value itself stays equal.
		/// </summary>
		static readonly DependencyProperty OwnerObjectProperty = DependencyProperty.RegisterAttached("OwnerObject",
																													typeof(object),
																													typeof(Validizor),
																													new FrameworkPropertyMetadata(null, OnOwnerObjectChanged));

		/// <summary>
		/// Built lazily by the first property-level validation and kept afterwards. Until then the
		/// Ruleset, RuleSource and SourceOverride setters only store their values.
		/// </summary>
		EnterpriseValidationRule validationRule;

		string propertyName;
		#endregion

		#region internal Members
		/// <summary>
		/// Used by both property and object validation, and changed only through RuleSource.
		/// </summary>
		ValidationSpecificationSource specificationSource = ValidationSpecificationSource.Both;

		string ruleset;

		bool objectValidation;

		bool isValid;

		string errorText;
		#endregion 

		#region Constructor
		public Validizor() {
			InitializeComponent();
			Loaded += Validizor_Loaded;
			// Hidden until a validation fails; from then on Validate shows or hides it.
			Visibility = Visibility.Collapsed;
		}
		/// <summary>
		/// Without a SourceOverride, a Source change before this runs validates with no owner yet.
		/// It reports the owner-null error until the owner binding set below triggers revalidation.
		/// A Source set without a binding gets no owner binding.
		/// </summary>
		void Validizor_Loaded(object sender, RoutedEventArgs e) {
			var sourcePropertyBinding = BindingOperations.GetBinding(this, SourceProperty);
			if (sourcePropertyBinding == null) {
				return;
			}
			Binding ownerObjectBinding;
			// assign the property name
			if (!CreatePropertyOwnerBinding(sourcePropertyBinding, out ownerObjectBinding, out this.propertyName)) {
				// An empty binding path leaves no owner to bind, so property validation can then
				// work only through a SourceOverride.
				return;
			}
			// assign owner object binding
			SetBinding(OwnerObjectProperty, ownerObjectBinding);         
		}

		#region OwnerObject
		object OwnerObject {
			get { return GetValue(OwnerObjectProperty); }
			set { SetValue(OwnerObjectProperty, value); }
		}
		static void OnOwnerObjectChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
			var validizor = obj as Validizor;
			// revalidate when the owner object is changed
			validizor.Validate();
		}
		#endregion


		#region Source
		public object Source {
			get { return GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		static void OnSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
			var validizor = obj as Validizor;
			// revalidate when the source is changed
			validizor.Validate();
		}
		#endregion
		#region Source Override
		/// <summary>
		/// Allows for overriding the type name and property name used in the validation rule
		/// when validating source that does not follow normal XAML data-binding. The SourceOverride is most
		/// useful when data-binding as one-time, since any changes to the source object's owner will be missed.
		/// </summary>
		public SourceOverrideType SourceOverride {
			get { return (SourceOverrideType)GetValue(SourceOverrideProperty); }
			set { SetValue(SourceOverrideProperty, value); }
		}

		/// <summary>
		/// Ignored until the rule exists, since CreateValidationRule reads SourceOverride itself.
		/// Clearing the override drops the rule, so the next validation rebuilds it from the owner
		/// object; it does not revalidate now.
		/// </summary>
		static void OnSourceOverrideChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
			var validizor = obj as Validizor;
			if (validizor.validationRule == null) {
				return;
			}
			var sourceOverride = args.NewValue as SourceOverrideType;
			if (sourceOverride == null || sourceOverride.OwnerType == null) {
				validizor.validationRule = null;
				return;
			}
			validizor.validationRule.SourceTypeName = sourceOverride.OwnerType.AssemblyQualifiedName;
			validizor.validationRule.PropertyName = sourceOverride.PropertyName;
			validizor.Validate();
		}
		#endregion

		#region Ruleset
		/// <summary>
		/// Before the rule exists, the name is only stored and is applied when the rule is created.
		/// Afterwards each set revalidates.
		/// </summary>
		public string Ruleset {
			get {
				return ruleset;
			}
			set {
				ruleset = value;
				if (validationRule != null) {
					validationRule.RulesetName = ruleset;
					Validate();
				}
			}
		}
		#endregion

		#region Object Validation
		/// <summary>
		/// If false, validate at the property level using the referenced onwer type, 
		/// where multiple properties pointing to the same source will be validated together against 
		/// the validator rules defined  at the property level.
		/// If true, validate the entire object using the Validator.Create method.
		/// All property-targeted rules will be called, but all property and 
		/// type-targeted rules for the source type will be called.
		/// Note: If validation is happening at the object level rather than at the declared type level,
		/// validators attached to objects deeper in the source object graph will not be called. You can
		/// utilize multiple Validizors to ensure complete coverage.
		/// </summary>
		public bool ObjectValidation {
			get { return objectValidation; }
			set { objectValidation = value; }
		}

		public string RuleSource {
			get {
				return specificationSource.ToString();
			}
			set {
				// Only exact enum names pass ("Both", not "both" or "2"). Anything else is logged
				// to the console and the previous value is kept, so Enum.Parse below cannot fail.
				if (!Enum.IsDefined(typeof(ValidationSpecificationSource), value)) {
					Console.WriteLine("\"{0}\" is not a valid Validizor RuleSource and is being ignored. Valid RuleSource values are:", value);
					foreach (var validSource in Enum.GetNames(typeof(ValidationSpecificationSource))) {
						Console.WriteLine("   \"{0}\"", validSource);
					}
					return;
				}
				specificationSource = (ValidationSpecificationSource)Enum.Parse(typeof(ValidationSpecificationSource), value);
				
				if (validationRule != null) {
					validationRule.SpecificationSource = specificationSource;
					Validate();
				}
			}
		}
		#endregion
		#endregion

		#region Public Properties
		public bool IsValid {
			get { return isValid; }
			// Raises PropertyChanged on every assignment, even when the value is unchanged.
			private set {
				isValid = value;
				OnPropertyChanged("IsValid");
			}
		}

		public string ErrorText {
			get { return errorText; }
			private set {
				errorText = value;
				OnPropertyChanged("ErrorText");
			}
		}
		#endregion

		#region Private / Internal Members
		/// <summary>
		/// Builds a binding to the object that owns the bound property and returns that property's
		/// name. For example, path "Hair.Count" gives property "Count" and owner path "Hair". Path
		/// "DateOfBirth" gives property "DateOfBirth" and no owner path, so the owner is the
		/// binding's source itself.
		/// </summary>
		static bool CreatePropertyOwnerBinding(Binding propertyBinding, out Binding ownerBinding, out string propertyName) {
			// the owner object path source should return a value identical to the Source binding,
			// but should not depend on property change notification. It should also exclude the
			// property name from the path.
			ownerBinding = new Binding();
			ownerBinding.AsyncState = propertyBinding.AsyncState;
			ownerBinding.BindsDirectlyToSource = propertyBinding.BindsDirectlyToSource;
			// Converters and the fallback are dropped, because the owner must arrive as the raw
			// object whose runtime type names the validation rule.
			ownerBinding.Converter = null;
			ownerBinding.ConverterCulture = null;
			ownerBinding.ConverterParameter = null;
			ownerBinding.ElementName = propertyBinding.ElementName;
			ownerBinding.FallbackValue = null;
			ownerBinding.IsAsync = propertyBinding.IsAsync;
			ownerBinding.Mode = propertyBinding.Mode;
			ownerBinding.NotifyOnSourceUpdated = false;
			ownerBinding.NotifyOnTargetUpdated = false;
			ownerBinding.NotifyOnValidationError = false;
			// No path means no property to name, and the caller then sets no owner binding.
			if (propertyBinding.Path == null || string.IsNullOrEmpty(propertyBinding.Path.Path)) {
				propertyName = string.Empty;
				return false;
			}
			// Splits at the last dot only: "People[0].Name" gives owner "People[0]" and property
			// "Name".
			var index = propertyBinding.Path.Path.LastIndexOf('.');
			if (index == -1) {
				propertyName = propertyBinding.Path.Path;
			} else {
				propertyName = propertyBinding.Path.Path.Substring(index + 1);
				ownerBinding.Path = new PropertyPath(propertyBinding.Path.Path.Substring(0, index));
			}
			// a null Source would bind to null explicitly rather than to the DataContext
			if (string.IsNullOrEmpty(propertyBinding.ElementName) && propertyBinding.Source != null) {
				ownerBinding.Source = propertyBinding.Source;
			}
			ownerBinding.UpdateSourceExceptionFilter = null;
			ownerBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			return true;
		}

		/// <summary>
		/// Returns false only when no override type is set and the owner object is still null. The
		/// rule takes the owner's runtime type at creation and keeps it, so later owners on the
		/// same binding are validated under that type name.
		/// </summary>
		bool CreateValidationRule() {
			var rule = new EnterpriseValidationRule();
			// use the OwnerType from the sourceOverride, 
			// if it is null use the ownerObject
			// otherwise use the propertyOwner
			var sourceOverride = SourceOverride;
			if (sourceOverride == null || sourceOverride.OwnerType == null) {
				var ownerObject = OwnerObject;
				if (ownerObject == null) {
					return false;
				}
				rule.SourceTypeName = ownerObject.GetType().AssemblyQualifiedName;
				rule.PropertyName = propertyName;
			} else {
				rule.SourceTypeName = sourceOverride.OwnerType.AssemblyQualifiedName;
				rule.PropertyName = sourceOverride.PropertyName;
			}
			// Ruleset and source are copied now; their setters update the rule afterwards.
			rule.RulesetName = Ruleset;
			rule.SpecificationSource = specificationSource;
			validationRule = rule;
			return true;
		}
		#endregion

		#region Public Members

		/// <summary>
		/// Visibility follows the result, so the control is visible only while invalid.
		/// </summary>
		public bool Validate() {
			if (ObjectValidation) {
				ValidateObject(Source);
			} else {
				ValidateProperty(Source);
			}
			Visibility = (IsValid)
							? Visibility.Collapsed 
							: Visibility.Visible;
			return IsValid;
		}

		private void ValidateProperty(object newValue) {

			System.Windows.Controls.ValidationResult results = null;
			if (validationRule == null) {
				if (!CreateValidationRule()) {
					// Also reached when the binding path was empty. The rule stays null, so
					// building it is retried at each validation until an owner or override exists.
					ErrorText = string.Format("{0} Property owner is null; Cannot validate", '•');
					IsValid = false;               
					return;
				}
			}
			if (validationRule != null) results = validationRule.Validate(newValue, CultureInfo.CurrentUICulture);
			IsValid = results.IsValid;
			// ErrorContent is cast, so the rule must report its message as a string or null.
			ErrorText = (string) results.ErrorContent;
		}

		private void ValidateObject(object newValue) {
			Validator validator = null;
			// A null Source creates no validator and gets the owner-null message below. Both, and
			// any other value, use both rule sources.
			if (newValue != null) switch (specificationSource) {
				case ValidationSpecificationSource.Attributes:
				validator = ValidationFactory.CreateValidatorFromAttributes(newValue.GetType(), ruleset);
				break;
				case ValidationSpecificationSource.Configuration:
				validator = ValidationFactory.CreateValidatorFromConfiguration(newValue.GetType(), ruleset);
				break;
				default:
				validator = ValidationFactory.CreateValidator(newValue.GetType(), ruleset);
				break;
			}          
			if (validator == null) {
				ErrorText = string.Format("{0} Property owner is null; Cannot validate", '•');
				IsValid = false; 
				return;
			} 
			var validationResults = validator.Validate(newValue);
			if (validationResults.IsValid) {
				ErrorText = string.Empty;
				IsValid = true;
			} else {
				ErrorText = FormatValidationResults(validationResults);
				IsValid = false;                    
			}
		}




		/// <summary>
		/// This static method may be used to perform ad hoc validation of objects of any IEnumerable type.
		/// The ValidatonResult items for each source object will be reported independently, rather than 
		/// as a single aggregate. Whether an aggregate validation method is necessary depends upon whether 
		/// inter-object dependencies that are not declared in the leaf object itself need to be validated.
		/// </summary>
		/// <param name="list">
		/// The list of objects of type System.Collections.IEnumerable
		/// </param>
		/// <param name="type">
		/// The type of the objects in the IEnumerable object list.
		/// </param>
		/// <param name="ruleset">
		/// The name of the ruleset to use when validating the objects in the list.
		/// </param>
		/// <param name="specificationSource">
		/// The ValidationSpecificationSource to use when validating the objects in the list.
		/// </param>
		/// <returns>
		/// The aggregate ValidationResults of all of the validations.
		/// </returns>
		public static ValidationResults Validate(IEnumerable list, Type type, string ruleset, ValidationSpecificationSource specificationSource) {
			Validator validator;
			switch (specificationSource) {
				case ValidationSpecificationSource.Attributes:
				validator = ValidationFactory.CreateValidatorFromAttributes(type, ruleset);
				break;
				case ValidationSpecificationSource.Configuration:
				validator = ValidationFactory.CreateValidatorFromConfiguration(type, ruleset);
				break;
				case ValidationSpecificationSource.Both:
				validator = ValidationFactory.CreateValidator(type, ruleset);
				break;
				default:
				throw new ArgumentException("Unknown ValidationSpecificationSource value");
			}
			var results = new ValidationResults();
			if (validator != null && list != null) {
				foreach (var obj in list) {
					results.AddAllResults(validator.Validate(obj));
				}
			}
			return results;
		}

		/// <summary>
		/// Like the overload above, but only invalid items are collected. Each is written under
		/// "title #n:", where n is its 1-based position counting valid items too; the third item
		/// gives "Person #3:". When all items are valid, the text is empty.
		/// </summary>
		public static ValidationResults Validate(IEnumerable list, Type type, string ruleset, ValidationSpecificationSource specificationSource, string title, out string formattedResults) {
			formattedResults = String.Empty;
			Validator validator;
			switch (specificationSource) {
				case ValidationSpecificationSource.Attributes:
				validator = ValidationFactory.CreateValidatorFromAttributes(type, ruleset);
				break;
				case ValidationSpecificationSource.Configuration:
				validator = ValidationFactory.CreateValidatorFromConfiguration(type, ruleset);
				break;
				case ValidationSpecificationSource.Both:
				validator = ValidationFactory.CreateValidator(type, ruleset);
				break;
				default:
				throw new ArgumentException("Unknown ValidationSpecificationSource value");
			}
			var results    = new ValidationResults();
			var stringBuilder = new StringBuilder();
			if (validator != null && list != null) {
				var count = 0;
				foreach (var obj in list) {
					++count;
					var validationResults = validator.Validate(obj);
					if (!validationResults.IsValid) {
						stringBuilder.AppendFormat("{0} #{1}:{2}", title, count, Environment.NewLine);
						stringBuilder.AppendLine(FormatValidationResults(validationResults));
						stringBuilder.AppendLine();
						results.AddAllResults(validationResults);
					}
				}
			}
			formattedResults = stringBuilder.ToString();
			return results;
		}

		/// <summary>
		/// Outputs the validation results in typical readable bulleted format
		/// </summary>
		/// <param name="validationResults">
		/// ValidationResults object to format as a List
		/// </param>
		/// <returns>
		/// A string containing the complete formatted validation rule results as a bulleted list
		/// </returns>
		public static string FormatValidationResults(ValidationResults validationResults) {
			// Each message becomes a bulleted line and the last line break is removed, so two
			// messages give "• A", a line break, then "• B". No results give an empty string.
			var stringBuilder = new StringBuilder();
			foreach (var item in validationResults) {
				stringBuilder.AppendLine(string.Format("{0} {1}", '•', item.Message));
			}
			if (stringBuilder.Length > 0) {
				stringBuilder.Remove(stringBuilder.Length - Environment.NewLine.Length, Environment.NewLine.Length);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Outputs the validation results in a reduced-lines format that is more easily read when an object has
		/// many validation rules.
		/// "(xcount) Validation Rule results message"
		/// </summary>
		/// <param name="validationResults">
		/// ValidationResults object to format as a List
		/// </param>
		/// <returns>
		/// A string containing the complete formatted validation rule results as a bulleted list
		/// </returns>
		public static string FormatValidationResultsGrouped(ValidationResults validationResults) {
			// Identical messages are counted once with their number, so A, B, A give "(x2) A" and
			// "(x1) B". Unlike FormatValidationResults, there is no bullet and the last line break
			// stays.
			var distinctResults = new Dictionary<string, int>();
			foreach (var item in validationResults) {
				var key = item.Message;
				if (!distinctResults.ContainsKey(key)) {
					distinctResults.Add(key, 1);
				} else {
					distinctResults[key] = distinctResults[key] + 1;
				}
			}
			var stringBuilder = new StringBuilder();
			foreach (var item in distinctResults) {
				stringBuilder.AppendFormat("(x{0}) {1}{2}",  item.Value, item.Key, Environment.NewLine);
			}
			return stringBuilder.ToString();
		}
		#endregion

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}

	/// <summary>
	/// Custom source helper for case where property was bound locally
	/// </summary>
	class PropertyMappedValidatorValueAccessBuilder : MemberValueAccessBuilder {
		#region MemberValueAccessBuilder Overrides
		protected override ValueAccess DoGetFieldValueAccess(System.Reflection.FieldInfo fieldInfo) {
			throw new NotSupportedException();
		}

		protected override ValueAccess DoGetMethodValueAccess(System.Reflection.MethodInfo methodInfo) {
			throw new NotSupportedException();
		}

		protected override ValueAccess DoGetPropertyValueAccess(System.Reflection.PropertyInfo propertyInfo) {
			return new PropertyMappedValidatorValueAccess(propertyInfo.Name);
		}
		#endregion
	}


	class PropertyMappedValidatorValueAccess : ValueAccess {
		public PropertyMappedValidatorValueAccess(string propertyName) {
			this.propertyName = propertyName;
		}

		/// <summary>
		/// Custom property names from source helper. Allows for the case where a property
		/// that is exposed by the XAML source object is mapped to a different property name.
		/// It gets the value of the property as defined on the bound owner.
		/// </summary>
		public override bool GetValue(object source, out object value, out string valueAccessFailureMessage) {
			value = null;
			valueAccessFailureMessage = null;

			var validationRule = source as EnterpriseValidationRule;
			if (propertyName.Equals(validationRule.PropertyName)) {
				return validationRule.GetValue(out value, out valueAccessFailureMessage);
			}
			valueAccessFailureMessage = string.Format(
				CultureInfo.CurrentUICulture,
				"The property name \"{0}\" is not mapped to validators in the naming context.",
					 propertyName);
			return false;
		}

		public override string Key {
			get { return propertyName; }
		}

		string propertyName;
	}
}
