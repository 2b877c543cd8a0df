/*
 * Describes hair by a style, a color kept as text, and a count. It adds a self-validation rule for
 * the Default ruleset, which the validation block calls through reflection with a results
 * collection.
 */
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace MyBusinessObjects {
    public enum HairColors {
        None,
        Black,
        Brown,
        Blond,
        Red,
        Gray
    }

    public enum HairStyles {
        Bald,
        Short,
        Long,
        Curly
    }

    [HasSelfValidation]
    public class Hair {
        public HairStyles Style { get; set; }

        // typed as text; the Default ruleset in App.config accepts only the HairColors names
        public string Color { get; set; } = HairColors.None.ToString();

        public int Count { get; set; }

        [SelfValidation(Ruleset = "Default")]
        public void ValidateBald(ValidationResults results) {
            // Only the Bald style is checked here: Bald with "None" and 0 passes, while Bald with
            // "Brown" or with a count of 5 adds one result.
            if (Style == HairStyles.Bald && (Color != HairColors.None.ToString() || Count != 0)) {
                results.AddResult(new ValidationResult("A Bald hair style must have a Hair Color of \"None\" and a Hair Count of 0.", this, null, null, null));
            }
        }

        public override string ToString() {
            return string.Format("{0}, {1}, {2}", Style, Color, Count);
        }
    }
}
