/*
 * A progress bar whose displayed Value is animated towards AnimatableValue rather than set
 * directly. Callers set AnimatableValue, and its change callback starts an eased DoubleAnimation
 * on Value, or jumps straight there when decreases are not to be animated. ProgressBar then
 * reports each animated step through OnValueChanged. When UseColoring is on, those steps switch
 * the visual state by threshold once the animation is close to its target.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Zalrevel.Controls {
    public class DalnonexProgressBar : ProgressBar {
        public static readonly DependencyProperty UseColoringProperty;
        public static readonly DependencyProperty UseOnlyIncrementalAnimationProperty;
        public static readonly DependencyProperty AnimatableValueProperty;
        public static readonly DependencyProperty AnimationDurationProperty;

        static DalnonexProgressBar() {
            UseColoringProperty = DependencyProperty.Register(
                nameof(UseColoring),
                typeof(bool),
                typeof(DalnonexProgressBar),
                new FrameworkPropertyMetadata(false));

            UseOnlyIncrementalAnimationProperty = DependencyProperty.Register(
                nameof(UseOnlyIncrementalAnimation),
                typeof(bool),
                typeof(DalnonexProgressBar),
                new FrameworkPropertyMetadata(false));

            // No default value is given, so AnimatableValue starts at 0.0, the default for double,
            // and the first change animates from 0.
            AnimatableValueProperty = DependencyProperty.Register(
                nameof(AnimatableValue),
                typeof(double),
                typeof(DalnonexProgressBar),
                new FrameworkPropertyMetadata(OnAnimatableValueChanged));

            AnimationDurationProperty = DependencyProperty.Register(
                nameof(AnimationDuration),
                typeof(Duration),
                typeof(DalnonexProgressBar),
                new FrameworkPropertyMetadata(new Duration(TimeSpan.FromMilliseconds(700))));

            // Makes the control look up a default style keyed by its own type instead of
            // ProgressBar's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DalnonexProgressBar), new FrameworkPropertyMetadata(typeof(DalnonexProgressBar)));
        }

        public bool UseColoring {
            get => (bool) GetValue(UseColoringProperty);
            set => SetValue(UseColoringProperty, value);
        }

        public bool UseOnlyIncrementalAnimation {
            get => (bool) GetValue(UseOnlyIncrementalAnimationProperty);
            set => SetValue(UseOnlyIncrementalAnimationProperty, value);
        }

        public double AnimatableValue {
            get => (double) GetValue(AnimatableValueProperty);
            set => SetValue(AnimatableValueProperty, value);
        }

        public Duration AnimationDuration {
            get => (Duration) GetValue(AnimationDurationProperty);
            set => SetValue(AnimationDurationProperty, value);
        }

        protected override void OnValueChanged(double oldValue, double newValue) {
            base.OnValueChanged(oldValue, newValue);

            // The state is re-evaluated only once Value is within 4 of the target, that is near
            // the end of an animation: with AnimatableValue 95 it changes for Values above 91 and
            // below 99. Setting Value directly while AnimatableValue is far away leaves the state
            // as it was.
            if (UseColoring && Math.Abs(newValue - AnimatableValue) < 4) {
                UpdateIndicatorVisualState(true);
            }
        }

        private static void OnAnimatableValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var progressBar = (DalnonexProgressBar) d;
            var from = (double) e.OldValue;
            var to = (double) e.NewValue;

            if (progressBar.UseOnlyIncrementalAnimation && to < from) {
                // The animation must be removed first because an active animation overrides a
                // local value, so without this step the assignment below would stay hidden behind
                // the running animation. A drop from 80 to 30 therefore jumps straight to 30.
                progressBar.BeginAnimation(ValueProperty, null);
                progressBar.Value = to;
                return;
            }

            var animation = new DoubleAnimation(from, to, progressBar.AnimationDuration) {
                EasingFunction = new CircleEase {EasingMode = EasingMode.EaseOut}
            };

            // The animation starts from the previous AnimatableValue, not from the Value currently
            // shown mid-animation. SnapshotAndReplace drops the previous animation, so finished
            // ones do not pile up in the chain.
            progressBar.BeginAnimation(ValueProperty, animation, HandoffBehavior.SnapshotAndReplace);
        }

        private void UpdateIndicatorVisualState(bool useTransitions) {
            // Thresholds are checked from the highest down: 95 gives MoreThan90, 75 gives
            // MoreThan60, and 59.9 gives Default.
            if (this.Value >= 90) {
                VisualStateManager.GoToState(this, "MoreThan90", useTransitions);
                return;
            } else if (this.Value >= 60) {
                VisualStateManager.GoToState(this, "MoreThan60", useTransitions);
                return;
            } else {
                VisualStateManager.GoToState(this, "Default", useTransitions);
            }

        }
    }
}
