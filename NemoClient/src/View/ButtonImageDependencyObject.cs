/*
 * Registers three attached properties, NormalImage, HoverImage and ClickImage. Each is an
 * ImageSource with a null default, and each has a static Get/Set pair so XAML can set it on any
 * element in the ButtonImageDependencyObject.NormalImage attribute form. The values are stored on
 * the target element, not on this class, so a style or template can read them from the element it
 * is applied to.
 */
namespace NemoClient.View
{
    /// <summary>
    /// provide attached properties for  Button object to custom the style of Button.
    /// </summary>
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// All members are static, so the class only serves as the owner type of the registrations and
    /// needs no instance.
    /// </summary>
    public class ButtonImageDependencyObject : DependencyObject
    {
        /// <summary>
        /// Normal ImageSource of Button.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.RegisterAttached(
            "NormalImage",
            typeof(ImageSource),
                   typeof(ButtonImageDependencyObject),
                   new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Hover ImageSource of Button.
        /// </summary>
        public static readonly DependencyProperty HoverImageProperty =
            DependencyProperty.RegisterAttached(
                "HoverImage",
                typeof(ImageSource),
                typeof(ButtonImageDependencyObject),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Click ImageSource of Button.
        /// </summary>
        public static readonly DependencyProperty ClickImageProperty =
            DependencyProperty.RegisterAttached(
                "ClickImage",
                typeof(ImageSource),
                typeof(ButtonImageDependencyObject),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Returns null when the image was never set on obj, since the metadata default is null.
        /// The cast is needed because GetValue returns object.
        /// </summary>
        public static ImageSource GetNormalImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ButtonImageDependencyObject.NormalImageProperty);
        }

        /// <summary>
        /// obj may be any DependencyObject, not only a Button, and the value is stored as a local
        /// value on it.
        /// </summary>
        public static void SetNormalImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ButtonImageDependencyObject.NormalImageProperty, value);
        }

        /// <summary>
        /// Same pattern as GetNormalImage, for the hover image.
        /// </summary>
        public static ImageSource GetHoverImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ButtonImageDependencyObject.HoverImageProperty);
        }

        /// <summary>
        /// Same pattern as SetNormalImage, for the hover image.
        /// </summary>
        public static void SetHoverImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ButtonImageDependencyObject.HoverImageProperty, value);
        }

        /// <summary>
        /// Same pattern as GetNormalImage, for the click image.
        /// </summary>
        public static ImageSource GetClickImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ButtonImageDependencyObject.ClickImageProperty);
        }

        /// <summary>
        /// Same pattern as SetNormalImage, for the click image.
        /// </summary>
        public static void SetClickImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ButtonImageDependencyObject.ClickImageProperty, value);
        }
    }
}
