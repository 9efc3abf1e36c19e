/*
 * Adds two styling properties to a progress bar, a fill brush and a corner radius, registered as
 * dependency properties so the control's XAML template can bind them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DotNetCommon.View.Controls
{
    /// <summary>
    /// Interaction logic for DTProgressBar.xaml
    /// </summary>
    public partial class DTProgressBar : ProgressBar
    {
        /// <summary>
        /// Registered without metadata, so the fill brush is null until a style or caller sets it.
        /// </summary>
        public static readonly DependencyProperty FillBrushProperty = DependencyProperty.Register("FillBrush", typeof(System.Windows.Media.Brush), typeof(DTProgressBar));

        public Brush FillBrush
        {
            get
            {  
                return (Brush)GetValue(FillBrushProperty);
            }
            set
            {
                SetValue(FillBrushProperty, value); 
            }
        }

        /// <summary>
        /// Registered without metadata, so the radius defaults to zero on every corner, giving
        /// square ends until set.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(DTProgressBar));

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        public DTProgressBar()
        {
            InitializeComponent();
        }
    }
}
