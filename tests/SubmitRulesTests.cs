/*
 * Checks which messages the Default ruleset gives for a Person whose hair is set per case, using a
 * validator built from configuration alone. Hair is reached through the configured Object
 * validator, which also runs Hair's self-validation.
 */
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using MyBusinessObjects;
using Xunit;

namespace ValidizorExample.Tests {
    // Submit's rules: the Default ruleset of the example's App.config, through the validator that Validizor.Validate creates for them.
    public class SubmitRulesTests {
        static string[] ValidatePerson(HairStyles style, string color, int count) {
            var person = new Person();
            person.Hair.Style = style;
            person.Hair.Color = color;
            person.Hair.Count = count;
            // Without a validation section in the config file this validator is empty, so every
            // case would pass.
            var validator = ValidationFactory.CreateValidatorFromConfiguration(typeof(Person), "Default");
            return validator.Validate(person).Select(result => result.Message).ToArray();
        }

        [Theory]
        [InlineData(HairStyles.Bald, "None", 0)]
        [InlineData(HairStyles.Long, "Brown", 100000)]
        public void ValidHairPasses(HairStyles style, string color, int count) {
            Assert.Empty(ValidatePerson(style, color, count));
        }

        [Theory]
        [InlineData(HairStyles.Bald, "Brown", 0, "A Bald hair style must have a Hair Color of \"None\" and a Hair Count of 0.")]
        [InlineData(HairStyles.Bald, "None", 5, "A Bald hair style must have a Hair Color of \"None\" and a Hair Count of 0.")]
        [InlineData(HairStyles.Long, "Purple", 100000, "Hair Color must be one of the Hair Color names, such as None, Brown or Blond.")]
        public void BrokenRuleGivesItsMessage(HairStyles style, string color, int count, string message) {
            // Each case gives exactly one message; the Purple case breaks only the configured
            // color-name check, since the bald rule ignores Long.
            Assert.Equal(new[] { message }, ValidatePerson(style, color, count));
        }
    }
}
