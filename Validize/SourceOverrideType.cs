/*
 * Pairs a type with a property name, which Validizor copies into its rule in place of the bound
 * owner's type and property.
 */
using System;

namespace Validize {
	/// <summary>
	/// Specifies a Type and Property Name
	/// </summary>
	public class SourceOverrideType {
		#region Public Members

		public Type OwnerType {
			get { return ownerType; }
			set { ownerType = value; }
		}

		public string PropertyName {
			get { return propertyName; }
			set { propertyName = value; }
		}

		#endregion

		#region private variables

		private Type ownerType;

		private string propertyName;

		#endregion      
	}
}
