// Stand-in for the DatePicker of the WPFSamplesLib sample library, which no registry here serves:
// the Value property that Window1.xaml binds, handed on to WPF's own DatePicker and kept in step with its SelectedDate.
using System;
using System.Windows;

namespace Microsoft.Samples.KMoore.WPFSamples.DateControls {
	public class DatePicker : System.Windows.Controls.DatePicker {
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
			typeof(DateTime?),
			typeof(DatePicker),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

		public DatePicker() {
			SelectedDateChanged += (sender, e) => Value = SelectedDate;
		}

		public DateTime? Value {
			get { return (DateTime?)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
			((DatePicker)obj).SelectedDate = (DateTime?)args.NewValue;
		}
	}
}
