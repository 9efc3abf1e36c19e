/*
 * Exposes a WaterMarkText property. Once loaded, it fills the cmbSizeMeasurement combo box with
 * all values of the SizeMeasurement enum.
 */
using System;
using System.Linq;
using System.Windows;
using DotNetCommon.Enums;

namespace DotNetCommon.View.WizardControls
{
	/// <summary>
	/// Interaction logic for SizeSelectionControl.xaml
	/// </summary>
	public partial class SizeSelectionControl
	{
		#region public string WaterMarkText { get; set; }

		public static readonly DependencyProperty WaterMarkTextProperty =
			DependencyProperty.Register("WaterMarkText", typeof(string), typeof(SizeSelectionControl), new PropertyMetadata(null));
		public string WaterMarkText
		{
			get { return (string)GetValue(WaterMarkTextProperty); }
			set { SetValue(WaterMarkTextProperty, value); }
		}
		#endregion


		public SizeSelectionControl()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

		/// <summary>
		/// The items source is assigned on each Loaded event, so reloading the control replaces the
		/// list instead of appending to it.
		/// </summary>
		void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			cmbSizeMeasurement.ItemsSource = Enum.GetValues(typeof(SizeMeasurement)).Cast<SizeMeasurement>();
		}
	}
}
