/*
 * Builds WPF DoubleAnimation timelines whose direction depends on a boolean: true runs from the
 * first value to the second, false runs the reverse. The plain overload returns a bare timeline.
 * The storyboard overloads wrap the animation in a Storyboard aimed at the control's Name and a
 * given dependency property, so the caller must begin it with the control as the name scope. The
 * value-based storyboard overload forwards to the callback overload, which lets callers compute
 * the endpoints from the control itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DotNetCommon.View.WizardControls
{
    public class AnimationHelper
    {
        public static Timeline DoubleAnimation(double from, double to, bool modifier, TimeSpan duration, DependencyProperty property)
        {
            var animation = new DoubleAnimation();
            // With modifier false the endpoints swap, so (0, 100, false) yields From = 100 and To
            // = 0.
            if (modifier)
            {
                animation.From = from;
                animation.To = to;
            }
            else
            {
                animation.To = from;
                animation.From = to;
            }
            animation.Duration = new Duration(duration);
            return animation;
        }

        public static Storyboard CreateDoubleAnimation<T>(T control, bool modifier, double from, double to, TimeSpan duration, DependencyProperty property) where T : Control
        {
            return CreateDoubleAnimation(control, modifier,
                    (p, a) => { a.From = from; a.To = to; },
                    (p, a) => { a.From = to; a.To = from; },
                    duration, property);
        }

        /// <summary>
        /// Callers supply onTrue and onFalse to set the endpoints. If the chosen callback is null,
        /// From and To stay unset and only the duration is applied.
        /// </summary>
        public static Storyboard CreateDoubleAnimation<T>(T control, bool modifier, Action<T, DoubleAnimation> onTrue, Action<T, DoubleAnimation> onFalse, TimeSpan duration, DependencyProperty property) where T : Control
        {
            // A null control is rejected here because its Name is read below to name the target.
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            var animation = new DoubleAnimation();
            if (modifier)
            {
                if (onTrue != null)
                {
                    onTrue(control, animation);
                }
            }
            else if (onFalse != null)
            {
                onFalse(control, animation);
            }

            animation.Duration = new Duration(duration);

            var result = new Storyboard();

            // Targeting is by name, so the storyboard only resolves when begun within a scope that
            // can find a control with this Name.
            Storyboard.SetTargetName(animation, control.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(property));

            result.Children.Add(animation);

            return result;
        }
    }
}
