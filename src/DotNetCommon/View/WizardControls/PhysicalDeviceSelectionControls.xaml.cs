/*
 * Declares three dependency properties, Title, RefreshButtonVisibility and IsUSBDeviceControl,
 * which callers can set or bind on this control. The code-behind holds no other logic beyond
 * loading its markup.
 */
using System.Windows;

namespace DotNetCommon.View.WizardControls 
{
    /// <summary>
    /// Interaction logic for PhysicalDeviceSelectionControls.xaml
    /// </summary>
    public partial class PhysicalDeviceSelectionControls
    {

        #region public string Title { get; set; }

        /// <summary>
        /// The title defaults to null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof (string), typeof (PhysicalDeviceSelectionControls), new PropertyMetadata(null));
        
        public string Title
        {
            get { return (string) GetValue(TitleProperty); }
            set {
                SetValue(TitleProperty, value);
            }
        }
        #endregion

        #region public Visibility RefreshButtonVisibility { get; set; }

        /// <summary>
        /// The refresh button is visible unless a caller sets another Visibility.
        /// </summary>
        public static readonly DependencyProperty RefreshButtonVisibilityProperty =
            DependencyProperty.Register("RefreshButtonVisibility", typeof (Visibility), typeof (PhysicalDeviceSelectionControls), new PropertyMetadata(Visibility.Visible));

        public Visibility RefreshButtonVisibility
        {
            get { return (Visibility) GetValue(RefreshButtonVisibilityProperty); }
            // Bindings and styles write through the dependency property and bypass this setter, so
            // any logic added here would not run for them.
            set
            {
                SetValue(RefreshButtonVisibilityProperty, value);
            }
        }
        #endregion

        #region public bool IsUSBDeviceControl { get; set; }

        /// <summary>
        /// This defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsUSBDeviceControlProperty =
            DependencyProperty.Register("IsUSBDeviceControl", typeof(bool), typeof(PhysicalDeviceSelectionControls), new PropertyMetadata(false));

        public bool IsUSBDeviceControl
        {
            get { return (bool)GetValue(IsUSBDeviceControlProperty); }
            set
            {
                SetValue(IsUSBDeviceControlProperty, value);
            }
        }
        #endregion

        public PhysicalDeviceSelectionControls()
        {
            InitializeComponent();
        }
    }
}
