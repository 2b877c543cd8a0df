using System;

namespace MyBusinessObjects {
    public class Person {
        /// <summary>
        /// Stays null until a date is picked.
        /// </summary>
        public DateTime? DateOfBirth { get; set; }

        // validated as an object by the Default ruleset in App.config
        public Hair Hair { get; set; } = new Hair();
    }
}
