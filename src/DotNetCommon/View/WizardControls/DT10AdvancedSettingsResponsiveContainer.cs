/*
 * Hosts a basic and an advanced content panel and lets the user slide between them when the
 * control is narrow. Each resize sets IsMaximized once the width reaches 660 pixels and stretches
 * any expanded slide panel to the new height. The template's show-basic and show-advanced buttons
 * start the slide transitions and move Z order, tab navigation and focus between the panels. The
 * transitionInProgress flag blocks further clicks until the AfterOnExpandedAction callbacks of
 * both panels have run. Assigning AdvancedContent keeps IsAdvancedContentSet in step, and the
 * show-advanced button is hidden while the advanced content is not visible.
 */
#region namespaces

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalraLia.NET.Common.Utils;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;

#endregion

namespace DotNetCommon.View.WizardControls 
{
    public class DT10AdvancedSettingsResponsiveContainer : Control
    {
        static DT10AdvancedSettingsResponsiveContainer()
        {
            // Points the default style key at this type, so the control takes its template from a
            // style keyed on DT10AdvancedSettingsResponsiveContainer.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata ( typeof( DT10AdvancedSettingsResponsiveContainer ), new FrameworkPropertyMetadata( typeof( DT10AdvancedSettingsResponsiveContainer ) ) );
        }
        
        #region Properties

        public UIElement BasicContent
        {
            get => ( UIElement ) GetValue ( BasicContentProperty );
            set => SetValue ( BasicContentProperty, value );
        }
        
        /// <summary>
        /// Property-changed callback for AdvancedContentProperty; it keeps IsAdvancedContentSet
        /// true exactly while AdvancedContent is non-null.
        /// </summary>
        private static void AdvancedContentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = dependencyObject as DT10AdvancedSettingsResponsiveContainer;
            if (control == null)
            {
                return;
            }

            control.IsAdvancedContentSet = control.AdvancedContent != null;
        }
        

        public UIElement AdvancedContent
        {
            get => ( UIElement ) GetValue ( AdvancedContentProperty );
            set => SetValue ( AdvancedContentProperty, value );
        }
        
        public bool IsContentEnabled
        {
            get => ( bool ) GetValue ( IsContentEnabledProperty );
            set => SetValue ( IsContentEnabledProperty, value );
        }

        public bool IsMaximized
        {
            get => ( bool ) GetValue ( IsMaximizedProperty );
            set => SetValue ( IsMaximizedProperty, value );
        }
        
        public bool IsOnlyAdvancedShown
        {
            get => ( bool ) GetValue ( IsOnlyAdvancedShownProperty );
            set => SetValue ( IsOnlyAdvancedShownProperty, value );
        }
        public bool IsAdvancedContentSet
        {
            get => ( bool ) GetValue ( IsAdvancedContentSetProperty );
            set => SetValue ( IsAdvancedContentSetProperty, value );
        }

        public ProjectType WizardTypeOwner
        {
            get => ( ProjectType ) GetValue ( WizardTypeOwnerProperty ); 
            set => SetValue ( WizardTypeOwnerProperty, value );
        }

        #endregion

        #region dependency properties

        public static readonly DependencyProperty BasicContentProperty = DependencyProperty.Register("BasicContent", typeof(UIElement), typeof(DT10AdvancedSettingsResponsiveContainer), new PropertyMetadata(null));
        public static readonly DependencyProperty AdvancedContentProperty = DependencyProperty.Register("AdvancedContent", typeof(UIElement), typeof(DT10AdvancedSettingsResponsiveContainer), new PropertyMetadata(null, AdvancedContentChanged));
        public static readonly DependencyProperty IsContentEnabledProperty = DependencyProperty.Register("IsContentEnabled", typeof(bool), typeof(DT10AdvancedSettingsResponsiveContainer), new PropertyMetadata(false));
        /// <summary>
        /// Defaults to true, so the control counts as maximized until the first SizeChanged
        /// recomputes the value from the real width.
        /// </summary>
        public static readonly DependencyProperty IsMaximizedProperty = DependencyProperty.Register("IsMaximized", typeof(bool), typeof(DT10AdvancedSettingsResponsiveContainer), new PropertyMetadata(true));
        public static readonly DependencyProperty IsOnlyAdvancedShownProperty = DependencyProperty.Register("IsOnlyAdvancedShown", typeof(bool), typeof(DT10AdvancedSettingsResponsiveContainer), new PropertyMetadata(false));
        public static readonly DependencyProperty IsAdvancedContentSetProperty = DependencyProperty.Register("IsAdvancedContentSet", typeof(bool), typeof(DT10AdvancedSettingsResponsiveContainer), new PropertyMetadata(false));
        /// <summary>
        /// The value is used here only as the label of the analytics event sent the first time the
        /// advanced panel is opened.
        /// </summary>
        public static readonly DependencyProperty WizardTypeOwnerProperty = DependencyProperty.Register("WizardTypeOwner", typeof(ProjectType), typeof(DT10AdvancedSettingsResponsiveContainer), new PropertyMetadata(ProjectType.BurnImage));

        #endregion

        #region const

        /// <summary>
        /// Set as MinWidth in the constructor; at 330 the control is exactly half of the 660 width
        /// at which OnSizeChanged treats it as maximized.
        /// </summary>
        private const int _minWidth = 330;
        
        #endregion

        #region constructor

        public DT10AdvancedSettingsResponsiveContainer()
        {
            MinWidth = _minWidth;
            isStatSent = false;
            // Every resize, including the first layout pass, goes through OnSizeChanged.
            SizeChanged += OnSizeChanged;
        }

        #endregion

        #region private

        /// <summary>
        /// Each panel is handled only when the template contains it as a SlidePanel and that panel
        /// is expanded, so a collapsed panel keeps its own height.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            if ( ( Template.FindName ( "AdvancedContentGrid", this ) is SlidePanel AdvancedSlidePanel ) && AdvancedSlidePanel.IsExpanded )
            {
                AdvancedSlidePanel.Height = sizeChangedEventArgs.NewSize.Height;
            }
            if ( ( Template.FindName ( "BasicContentGrid", this ) is SlidePanel BasicSlidePanel ) && BasicSlidePanel.IsExpanded )
            {
                BasicSlidePanel.Height = sizeChangedEventArgs.NewSize.Height;
            }

            // For example, a width of 700 gives true and clears IsOnlyAdvancedShown, while a width
            // of 500 gives false and leaves IsOnlyAdvancedShown as it was.
            IsMaximized = sizeChangedEventArgs.NewSize.Width >= 660;

            if ( IsMaximized )
            {
                IsOnlyAdvancedShown = false;
            }

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Nothing is wired unless both buttons exist in the template; the handlers are
            // attached each time a template is applied.
            if ( ( Template.FindName ( "btnShowAdvanced", this ) is Button showAdvanced ) && ( Template.FindName ( "btnShowBasic", this ) is Button showBasic ) )
            {
                showAdvanced.Click += btnShowAdvanced_OnClick;
                showBasic.Click += btnShowBasic_OnClick;

                if ( AdvancedContent != null )
                {
                    // Starts in the basic view: the basic content joins the tab cycle and the
                    // advanced content is taken out of it.
                    BasicContent?.SetCurrentValue ( KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Continue );
                    AdvancedContent?.SetCurrentValue ( KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.None );
                    // Called once directly to bring the show-advanced button in line with the
                    // current visibility before the event subscription; the handler ignores its
                    // arguments, so empty ones suffice.
                    AdvancedContentOnIsVisibleChanged ( null, new DependencyPropertyChangedEventArgs ( ) );
                    AdvancedContent.IsVisibleChanged += AdvancedContentOnIsVisibleChanged;
                }
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the button's layout space while it is not shown.
        /// </summary>
        private void AdvancedContentOnIsVisibleChanged(object s, DependencyPropertyChangedEventArgs e)
        {
            if ( Template.FindName ( "btnShowAdvanced", this ) is Button showAdvanced )
            { 
                if (AdvancedContent.Visibility != Visibility.Visible)
                {
                    showAdvanced.Visibility = Visibility.Hidden;
                }
                else
                {
                    showAdvanced.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Slides the basic panel over the advanced one; does nothing while a transition is running
        /// or when the basic panel is already expanded.
        /// </summary>
        private void btnShowBasic_OnClick(object sender, RoutedEventArgs e)
        {
            if ( transitionInProgress )
            {
                return;
            }

            var advancedSlidePanel = Template.FindName("AdvancedContentGrid", this) as SlidePanel;
            var basicSlidePanel = Template.FindName("BasicContentGrid", this) as SlidePanel;

            if (basicSlidePanel.IsExpanded)
            {
                return;
            }

            transitionInProgress = true;

            BasicContent?.SetCurrentValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Continue);
            AdvancedContent?.SetCurrentValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.None);

            // False makes show-advanced the tab stop and removes show-basic from tab order.
            changeTabStopForAdvancedButtons(false);

            IsOnlyAdvancedShown = false;

            // Chains the steps: once the basic panel has expanded, the advanced panel collapses
            // and focus moves to the show-advanced button. The flag is cleared only after the
            // advanced panel's own callback runs.
            basicSlidePanel.AfterOnExpandedAction += () =>
            {
                advancedSlidePanel.AfterOnExpandedAction += () =>
                {
                    transitionInProgress = false;

                };
                advancedSlidePanel.IsExpanded = false;
                (Template.FindName("btnShowAdvanced", this) as Button).Focus();
            };
            // The basic panel is raised above the advanced one so that it slides over it.
            Panel.SetZIndex(basicSlidePanel, 2);
            Panel.SetZIndex(advancedSlidePanel, 1);
            basicSlidePanel.IsExpanded = true;
        }

        /// <summary>
        /// Mirror of btnShowBasic_OnClick for the advanced panel; it also hides the panel's scroll
        /// bar during the slide and sends a one-time analytics event.
        /// </summary>
        private void btnShowAdvanced_OnClick(object sender, RoutedEventArgs e)
        {
            if ( transitionInProgress )
            {
                return;
            }

            var advancedSlidePanel = Template.FindName("AdvancedContentGrid", this) as SlidePanel;
            var basicSlidePanel = Template.FindName("BasicContentGrid", this) as SlidePanel;
            

            if (advancedSlidePanel.IsExpanded)
            {
                return;
            }

            transitionInProgress = true;

            AdvancedContent?.SetCurrentValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Continue);
            BasicContent?.SetCurrentValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.None);

            changeTabStopForAdvancedButtons(true);

            IsOnlyAdvancedShown = true;
            
            // The scroll viewer inside the advanced panel is fetched before the transition so that
            // both the hide and the later restore act on the same instance.
            ScrollViewer scroll = advancedSlidePanel.FindChild<ScrollViewer>();
            
            advancedSlidePanel.AfterOnExpandedAction += () =>
            {
                basicSlidePanel.AfterOnExpandedAction += () =>
                {
                    transitionInProgress = false;

                };
                basicSlidePanel.IsExpanded = false;

                // The vertical scroll bar comes back as Auto only after the basic panel has
                // collapsed, so it stays hidden for the whole slide.
                scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

                (Template.FindName("btnShowBasic", this) as Button).Focus();
            };
            Panel.SetZIndex(basicSlidePanel, 1);
            Panel.SetZIndex(advancedSlidePanel, 2);
            advancedSlidePanel.IsExpanded = true;

            scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;

            // isStatSent makes the event fire at most once per control instance, however often the
            // advanced panel is opened.
            if (!isStatSent)
            {
                isStatSent = true;
                SenderGoogleAnalytics.SendMessageEvent("Wizards", WizardTypeOwner.ToString(), "Advanced", 0);
            }

        }

        /// <summary>
        /// Keeps exactly one of the two toggle buttons in tab order: true makes show-basic a tab
        /// stop and removes show-advanced, false does the reverse.
        /// </summary>
        private void changeTabStopForAdvancedButtons(bool isTabStop)
        {
            if (Template.FindName("btnShowBasic", this) is Button showBasic)
            {
                showBasic.IsTabStop = isTabStop;
            }

            if (Template.FindName("btnShowAdvanced", this) is Button showAdvanced)
            {
                showAdvanced.IsTabStop = !isTabStop;
            }
        }
      

        /// <summary>
        /// Set when a slide starts and cleared in the innermost AfterOnExpandedAction callback;
        /// both click handlers return at once while it is set.
        /// </summary>
        private bool transitionInProgress;
        private bool isStatSent;
        #endregion
    }
}
