/*
 * Hosts an editable list of Person objects, with buttons to add, remove and validate people. The
 * window sets itself as DataContext so its bindings can reach PeopleList. Add and remove change
 * the list and then refresh the ListView, because a plain List raises no change notifications.
 * Submit runs Validizor over the whole list and shows the outcome in a message box. Focus handlers
 * fill a help text box with hints for each field.
 */
using MyBusinessObjects;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;
using Validize;
using Microsoft.Samples.KMoore.WPFSamples.DateControls;

namespace ValidizorExample {
    public partial class Window1 : System.Windows.Window {
        
        private List<Person> peopleList;

        public Window1() {
            InitializeComponent();
            // DataContext locally referenced by the binding statements
            DataContext = this;
        }

        // needed for binding
        public List<Person> PeopleList {
            get {
                // Creates the list lazily on first access, so the binding and the button handlers
                // all get the same non-null instance.
                if (peopleList == null) {
                    peopleList = new List<Person>();
                }
                return peopleList;
            }
        }

        private void NewPersonButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            Person p = new Person();
            PeopleList.Add(p);

            // refresh Items to update changes, select new Person.
            PeopleListView.SelectedItem = p;
            // Without Refresh the ListView would not show the added person, since List<Person>
            // does not notify the view of changes.
            PeopleListView.Items.Refresh();
            PeopleListView.ScrollIntoView(p);
        }

        private void RemovePersonButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            // SelectedItem is null when no row is selected; List.Remove then finds no match,
            // returns false and leaves the list unchanged.
            Person p = (Person)this.PeopleListView.SelectedItem;
            PeopleList.Remove(p);
            PeopleListView.Items.Refresh();
        }

        private void Submit_Click(object sender, System.Windows.RoutedEventArgs e) {
            string errors;
            // Validates every person in the list against the Default rule set, with the rules
            // taken from configuration. The error text comes back through the out parameter and is
            // shown only when the result is invalid.
            var results = Validizor.Validate(PeopleList, typeof(Person), "Default", Microsoft.Practices.EnterpriseLibrary.Validation.ValidationSpecificationSource.Configuration, "Person", out errors);

            if (!results.IsValid) {
                // The format uses {0} twice, so two line breaks separate the heading from the list
                // of errors.
                System.Windows.MessageBox.Show(string.Format("The following errors must be corrected: {0}{0}{1}", Environment.NewLine, errors));
            }
            else {
                System.Windows.MessageBox.Show("Success!");
            }
        }
        
        private void LostKeyboardFocus(object sender, System.Windows.RoutedEventArgs e) {
            // Clears the hint text so a field's hint is not left showing after focus moves away
            // from it.
            DemoComments.Text = string.Empty;
        }

        private void HairCount_GotKeyboardFocus(object sender, System.Windows.RoutedEventArgs e) {
            DemoComments.Text = "Try entering a bad value such as \"123a\". Notice the value doesn't show up in the current Hair column of the ListView.  Binding cannot convert \"123a\" to an integer, and so it cannot set Hair.Count." + Environment.NewLine + Environment.NewLine +
                "To avoid this, a control would be needed that only allows integer values to be entered.  Date of Birth is always entered as a DateTime because a DatePicker control is used.";
        }

        private void DateOfBirth_GotKeyboardFocus(object sender, System.Windows.RoutedEventArgs e) {
            DemoComments.Text = "Notice how a DatePicker control is used for Date of Birth.  This is to prevent the user from entering a non-DateTime value." + Environment.NewLine +
                "Hair Count can be used to demonstrate what happens when data is entered that can not be converted to the source type.";
        }

        private void HairStyle_GotKeyboardFocus(object sender, System.Windows.RoutedEventArgs e) {
            DemoComments.Text = "For Hair Style, a ComboBox is used.  In this case it is impossible to enter a value that does not exist." + Environment.NewLine +
                Environment.NewLine +
                "But you can choose a Style that conflicts with other Hair properties."+ Environment.NewLine +  
                Environment.NewLine +
                "For example, a Bald hair style must have a Hair color of \"None\" and a Hair count of 0." + Environment.NewLine +
                Environment.NewLine +
                "I have put a Validizor on the Hair property itself to show how an object can be invalid despite all of its " +
                "indivdual propery being valid.";
        }

        private void HairColor_GotKeyboardFocus(object sender, System.Windows.RoutedEventArgs e) {
            // Builds the hint from the HairColors enum itself, so any member added to the enum is
            // listed without changing this text. Each value goes on its own line.
            DemoComments.Text = "Acceptable Hair Color values are:"+ Environment.NewLine + Environment.NewLine;

            // display possible values of hair color from enum
            foreach (HairColors color in Enum.GetValues(typeof(HairColors))) {
                DemoComments.Text += color.ToString() + Environment.NewLine;
            }
        }
    }
}
