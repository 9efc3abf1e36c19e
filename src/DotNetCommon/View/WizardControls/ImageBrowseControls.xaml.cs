/*
 * Shows a title, a path text box and a browse button for picking a disc image file. Dependency
 * properties let the owner bind the browse command, path, title text and visibility.
 * OnApplyTemplate gives the text box and the button accessible names. A file dropped on the text
 * box is written to the data context's ImagePath if it passes image validation.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.View.Controls.CharacterRestrictingTextBoxes;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Localization;

namespace DotNetCommon.View.WizardControls
{
    /// <summary>
    /// Interaction logic for ImageBrowseControls.xaml
    /// </summary>
    public partial class ImageBrowseControls
    {
        public static readonly DependencyProperty BrowseCommandProperty =
            DependencyProperty.Register("BrowseCommand", typeof(ICommand), typeof(ImageBrowseControls), new PropertyMetadata(null));
        public static readonly DependencyProperty FilePathProperty =
            DependencyProperty.Register("FilePath", typeof(string), typeof(ImageBrowseControls), new PropertyMetadata("not_set"));
        /// <summary>
        /// Binds two-way by default and pushes every change to the source at once; the default is
        /// false.
        /// </summary>
        public static readonly DependencyProperty IsOverrideDefaultBindingProperty =
            DependencyProperty.Register("IsOverrideDefaultBinding", typeof(bool), typeof(ImageBrowseControls),
                                        new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, DefaultValue = false });
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ImageBrowseControls), new PropertyMetadata(null));
        public static readonly DependencyProperty TitleHintProperty =
            DependencyProperty.Register("TitleHint", typeof(string), typeof(ImageBrowseControls), new PropertyMetadata(null));
        public static readonly DependencyProperty IsTextBoxEnabledProperty =
            DependencyProperty.Register("IsTextBoxEnabled", typeof(bool), typeof(ImageBrowseControls), new PropertyMetadata(true));
        public static readonly DependencyProperty TitleVisibilityProperty =
            DependencyProperty.Register("TitleVisibility", typeof(Visibility), typeof(ImageBrowseControls), new PropertyMetadata(Visibility.Visible));

        public ICommand BrowseCommand
        {
            get { return (ICommand)GetValue(BrowseCommandProperty); }
            set { SetValue(BrowseCommandProperty, value); }
        }

        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        public bool IsOverrideDefaultBinding
        {
            get { return (bool)GetValue(IsOverrideDefaultBindingProperty); }
            set { SetValue(IsOverrideDefaultBindingProperty, value); }
        }
        
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        

        public string TitleHint
        {
            get { return (string)GetValue(TitleHintProperty); }
            set { SetValue(TitleHintProperty, value); }
        }
        
        public bool IsTextBoxEnabled
        {
            get { return (bool)GetValue(IsTextBoxEnabledProperty); }
            set { SetValue(IsTextBoxEnabledProperty, value); }
        }
        

        public Visibility TitleVisibility
        {
            get { return (Visibility)GetValue(TitleVisibilityProperty); }
            set { SetValue(TitleVisibilityProperty, value); }
        }
       
        /// <summary>
        /// Null whenever DataContext does not implement IBrowseImageFileModel.
        /// </summary>
        private IBrowseImageFileModel _dataContext
        {
            get { return DataContext as IBrowseImageFileModel; }
        }
        
        public ImageBrowseControls()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The text box's automation name is copied from the title block's text only when the
            // template is applied, so later changes to Title do not reach it.
            if ( ( Template.FindName ( "tbPath", this ) is PathTextBox tbPath ) && ( Template.FindName ( "tbTitle", this ) is TextBlock tbTitle ) )
            {
                AutomationProperties.SetName ( tbPath, tbTitle.Text );
            }
            if ( ( Template.FindName ( "btnBrowse", this ) is Button buttonBrowse ) )
            {
                // Looks up the button's localized accessible name by id; the name is applied only
                // when the lookup returns a non-null string.
                var buttonName = DTLocalization.GetString ( 8313 );
                if (buttonName !=null)
                    AutomationProperties.SetName ( buttonBrowse, buttonName );
            }
        }

        /// <summary>
        /// Accepts every drag as a copy. Marking it handled in the preview phase keeps the text
        /// box's own drag handling from replacing the effect.
        /// </summary>
        private void imageFileTextBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }
        
        /// <summary>
        /// Only the first dropped file is used and the rest are ignored. The path goes to the view
        /// model rather than into the text box, and only if it validates as one of the mountable
        /// disc image types.
        /// </summary>
        private void imageFileTextBox_PreviewDrop(object sender, DragEventArgs e)
        {
            if (((DataObject)e.Data).GetFileDropList().Count > 0)
            {
                var filePath = ((DataObject)e.Data).GetFileDropList()[0];
                if (Validators.ValidateDragNDropImage(filePath, ImagesType.AllMountDiscImages))
                {
                    _dataContext.ImagePath = filePath;
                }
            }
        }
    }
}
