/*
 * Rotates the logo in separate steps. On each load it resets the logo's rotation to zero about its
 * centre and builds one relative DoubleAnimation from RotationIncrementAmount and RotationSpeed.
 * An async loop on the UI thread then replays that animation. The loop waits AnimationStartDelay
 * once, then starts a step every RotationIncrementDelay milliseconds until Unloaded clears
 * _isAnimationRunning or a later load bumps _animationRun.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SeltaRio.Controls.CustomControls
{
	public partial class GartaTroLogoSpinner : UserControl
	{
		/// <summary>
		/// Degrees added per step; because the animation uses By, the steps add up, e.g. 0, 120,
		/// 240, 360 with the default.
		/// </summary>
		public static readonly DependencyProperty RotationIncrementAmountProperty = DependencyProperty.Register(
				"RotationIncrementAmount",
				typeof(double),
				typeof(GartaTroLogoSpinner),
				new PropertyMetadata(120d));

		public static readonly DependencyProperty RotationSpeedProperty = DependencyProperty.Register(
				"RotationSpeed",
				typeof(double),
				typeof(GartaTroLogoSpinner),
				new PropertyMetadata(200d));

		public static readonly DependencyProperty AnimationStartDelayProperty = DependencyProperty.Register(
				"AnimationStartDelay",
				typeof(double),
				typeof(GartaTroLogoSpinner),
				new PropertyMetadata(500d));

		/// <summary>
		/// Milliseconds between the starts of two steps, not the pause after one; with the defaults
		/// each 200 ms turn is followed by 600 ms of rest, so three steps make a full turn every
		/// 2.4 s.
		/// </summary>
		public static readonly DependencyProperty RotationIncrementDelayProperty = DependencyProperty.Register(
				"RotationIncrementDelay",
				typeof(double),
				typeof(GartaTroLogoSpinner),
				new PropertyMetadata(800d));

		public double RotationIncrementAmount
		{
			get { return (double)GetValue(RotationIncrementAmountProperty); }
			set { SetValue(RotationIncrementAmountProperty, value); }
		}

		public double RotationSpeed
		{
			get { return (double)GetValue(RotationSpeedProperty); }
			set { SetValue(RotationSpeedProperty, value); }
		}

		public double AnimationStartDelay
		{
			get { return (double)GetValue(AnimationStartDelayProperty); }
			set { SetValue(AnimationStartDelayProperty, value); }
		}

		public double RotationIncrementDelay
		{
			get { return (double)GetValue(RotationIncrementDelayProperty); }
			set { SetValue(RotationIncrementDelayProperty, value); }
		}

		/// <summary>
		/// The loop reads this only when a delay ends, so after Unloaded no further step starts and
		/// the loop exits within one RotationIncrementDelay.
		/// </summary>
		private bool _isAnimationRunning;
		private int _animationRun;

		public GartaTroLogoSpinner()
		{
			InitializeComponent();
			// Duration and By are read each time the control loads, after XAML and bindings apply,
			// so a spinner stopped by Unloaded starts again when it is loaded again.
			Loaded += Logo_Loaded;

			Unloaded += Logo_Unloaded;
		}

		private void Logo_Loaded(object sender, RoutedEventArgs e)
		{
			var animation = InitializationAnimation();
			RunAnimation(animation);
		}

		private DoubleAnimation InitializationAnimation()
		{
			// A new transform on each load restarts the angle at zero, and the 0.5,0.5 origin
			// turns the logo about its centre instead of its top-left corner.
			LogoControl.RenderTransform = new RotateTransform(0);
			LogoControl.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
			return new DoubleAnimation
			{
				By = RotationIncrementAmount,
				Duration = TimeSpan.FromMilliseconds(RotationSpeed),
			};
		}

		private async void RunAnimation(DoubleAnimation myAnimation)
		{
			// Waits once before the first step, so a short-lived spinner never moves; a change to
			// AnimationStartDelay after this point is not seen.
			// A newer run, started by a later Loaded, ends this one.
			int run = ++_animationRun;
			_isAnimationRunning = true;
			await Task.Delay(TimeSpan.FromMilliseconds(AnimationStartDelay));
			// Read once, after the start delay, so later changes to RotationIncrementDelay do not
			// reach this run.
			var incrementDelayTimeSpan = TimeSpan.FromMilliseconds(RotationIncrementDelay);
			while (_isAnimationRunning && run == _animationRun)
			{
				// With no From, each step starts at the current animated angle and adds By, which
				// lets the same animation object serve every step.
				LogoControl.RenderTransform.BeginAnimation(RotateTransform.AngleProperty,myAnimation);
				await Task.Delay(incrementDelayTimeSpan);
			}
		}

		private void Logo_Unloaded(object sender, RoutedEventArgs e)
		{
			_isAnimationRunning = false;
		}
	}
}
