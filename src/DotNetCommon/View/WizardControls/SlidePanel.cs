/*
 * A content control that changes its Height between ClosedHeight and PanelHeight when IsExpanded
 * changes, animating over 300 ms when the panel has a Name. The change callback runs two one-shot
 * hooks. BeforeOnExpandedAction runs at once and is cleared. AfterOnExpandedAction is attached to
 * the storyboard's Completed event and cleared after it runs. Unnamed panels jump to the final
 * height, because the animation targets by name. Changing ClosedHeight sets Height immediately.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DotNetCommon.View.WizardControls
{
    public class SlidePanel : ContentControl
    {
        /// <summary>
        /// Both heights default to 5.0.
        /// </summary>
        public static readonly DependencyProperty PanelHeightProperty = DependencyProperty.Register("PanelHeight", typeof (double), typeof (SlidePanel), new UIPropertyMetadata(5.0));

        public static readonly DependencyProperty ClosedHeightProperty = DependencyProperty.Register("ClosedHeight", typeof (double), typeof (SlidePanel), new UIPropertyMetadata(5.0, OnClosedHeightChange));

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof (bool), typeof (SlidePanel), new UIPropertyMetadata(false, OnExpandedChanged));

        public double PanelHeight
        {
            get { return (double) GetValue(PanelHeightProperty); }
            set { SetValue(PanelHeightProperty, value); }
        }

        public double ClosedHeight
        {
            get { return (double) GetValue(ClosedHeightProperty); }
            set { SetValue(ClosedHeightProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool) GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// This static lock is shared by every SlidePanel instance.
        /// </summary>
        private static readonly object actionLocker = new object();

        /// <summary>
        /// These are public fields, not dependency properties. Each is used once and then reset to
        /// null by the change callback.
        /// </summary>
        public Action AfterOnExpandedAction = null;
        public Action BeforeOnExpandedAction = null;

        private static void OnExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            var panel = d as SlidePanel;
            if (panel == null)
            {
                return;
            }

            var isExpanded = (bool)e.NewValue;
            panel.IsExpanded = isExpanded;

            var isNowExpanded = (bool) panel.GetValue(IsExpandedProperty);

            if (panel.BeforeOnExpandedAction != null)
            {
                panel.BeforeOnExpandedAction();
                panel.BeforeOnExpandedAction = null;
            }

            if (!string.IsNullOrEmpty(panel.Name))
            {
                // Expanding animates from ClosedHeight to PanelHeight. Collapsing starts from the
                // current Height, so a collapse during an expansion continues from wherever the
                // height is.
                var storyboard = AnimationHelper.CreateDoubleAnimation(panel, isNowExpanded,
                    (p, a) =>
                    {
                        a.From = (double) p.GetValue(ClosedHeightProperty);
                        a.To = (double) p.GetValue(PanelHeightProperty);
                    },
                    (p, a) =>
                    {
                        a.From = (double) p.GetValue(Control.HeightProperty);
                        a.To = (double) p.GetValue(ClosedHeightProperty);
                    },
                    TimeSpan.FromMilliseconds(300),
                    Control.HeightProperty);

                lock (actionLocker)
                {
                    // The after-hook is attached only if it was set before this point. It is
                    // cleared once the storyboard completes.
                    if (panel.AfterOnExpandedAction != null)
                    {
                        storyboard.Completed += (sender, args) =>
                        {
                            panel.AfterOnExpandedAction();
                            panel.AfterOnExpandedAction = null;
                        };
                    }
                }
                // The panel is passed as the containing object, so the target name resolves to
                // this panel.
                storyboard.Begin(panel);
            }
            else
            {
                // In this unnamed branch AfterOnExpandedAction is neither invoked nor cleared.
                panel.Height = panel.IsExpanded ? panel.PanelHeight : panel.ClosedHeight;
            }
        }

        /// <summary>
        /// Height is set to the new closed height regardless of IsExpanded.
        /// </summary>
        private static void OnClosedHeightChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as SlidePanel;
            if (panel != null)
            {
                panel.Height = (double) e.NewValue;
            }
        }

        /// <summary>
        /// Overriding the default style key makes WPF look up the theme style keyed by SlidePanel.
        /// </summary>
        static SlidePanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SlidePanel), new FrameworkPropertyMetadata(typeof(SlidePanel)));
        }
    }
}
