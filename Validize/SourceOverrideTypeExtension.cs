/*
 * Lets XAML build a SourceOverrideType inline: both setters write straight into one instance made
 * at construction, and ProvideValue ignores the service provider and returns that same instance.
 */
using System;
using System.Windows.Markup;

namespace Validize {
	public class SourceOverrideTypeExtension : MarkupExtension {
		#region Public Properties
		public Type OwnerType {
			get {
				return sourceOverride.OwnerType;
			}
			set {
				sourceOverride.OwnerType = value;
			}
		}

		public string PropertyName {
			get {
				return sourceOverride.PropertyName;
			}
			set {
				sourceOverride.PropertyName = value;
			}
		}
		#endregion

		#region MarkupExtension Overrides
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this.sourceOverride;
		}
		#endregion

		#region Private variables
		private SourceOverrideType sourceOverride = new SourceOverrideType();
		#endregion
	}
}
