/*
 * Animates a GridLength, such as a grid column width, between two pixel values by interpolating on
 * the animation clock's progress. From and To live in dependency properties. WPF calls
 * GetCurrentValue on each tick, and each call returns a new pixel GridLength.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace NemoClient.Controls.Animation
{
	/// <summary>
	/// 表格宽度渐变动画类
	/// </summary>
	public class GridLengthAnimation : AnimationTimeline
	{
		public static readonly DependencyProperty FromProperty =
			DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));

		public static readonly DependencyProperty ToProperty =
			DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));

		public override Type TargetPropertyType
		{
			get
			{
				return typeof(GridLength);
			}
		}

		/// <summary>
		/// Freezable cloning needs a fresh instance of this concrete type.
		/// </summary>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new GridLengthAnimation();
		}

		/// <summary>
		/// The default origin and destination values are ignored, so only From and To drive the
		/// result. Only their numeric Value is read, so a star length counts as that many pixels.
		/// </summary>
		public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
		{
			double fromVal = ((GridLength)GetValue(GridLengthAnimation.FromProperty)).Value;
			double toVal = ((GridLength)GetValue(GridLengthAnimation.ToProperty)).Value;

			// Both branches give the same linear blend from From to To. For example, From 200, To
			// 50 and progress 0.4 gives 0.6 × 150 + 50 = 140, which equals 200 − 0.4 × 150.
			if (fromVal > toVal)
				return new GridLength((1 - animationClock.CurrentProgress.Value) * (fromVal - toVal) + toVal, GridUnitType.Pixel);
			else
				return new GridLength((animationClock.CurrentProgress.Value) * (toVal - fromVal) + fromVal, GridUnitType.Pixel);
		}

		/// <summary>
		/// 起始长度
		/// </summary>
		public GridLength From
		{
			get
			{
				return (GridLength)GetValue(GridLengthAnimation.FromProperty);
			}
			set
			{
				SetValue(GridLengthAnimation.FromProperty, value);
			}
		}

		/// <summary>
		/// 目的长度
		/// </summary>
		public GridLength To
		{
			get
			{
				return (GridLength)GetValue(GridLengthAnimation.ToProperty);
			}
			set
			{
				SetValue(GridLengthAnimation.ToProperty, value);
			}
		}
	}
}
