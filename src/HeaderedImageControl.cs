/*
 * Adds an image to a headered content control. Three dependency properties hold the source, width
 * and height, and each change callback copies its value onto the Image that the template names
 * PART_image. Values set before the template is applied have no image to go to, so OnApplyTemplate
 * looks up the part and copies all three in. After that, the callbacks keep the part in step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GradFlash
{
    public class HeaderedImageControl : HeaderedContentControl
    {
        /// <summary>
        /// Stays null until OnApplyTemplate runs, and the change callbacks skip the copy while it
        /// is null.
        /// </summary>
        private Image PART_image = null;

        public HeaderedImageControl()
        {
            DefaultStyleKey = typeof(HeaderedImageControl);
        }

        /// <summary>
        /// Defaults to null, so no image shows until a source is set.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(
                "ImageSource",
                typeof(ImageSource),
                typeof(HeaderedImageControl),
                new PropertyMetadata(null, new PropertyChangedCallback(ImageSourceChanged)));

        private static void ImageSourceChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs args)
        {
            HeaderedImageControl target = dobj as HeaderedImageControl;
            ImageSource newSource = args.NewValue as ImageSource;

            // Before the template is applied there is no image part, so the value stays in the
            // property and OnApplyTemplate copies it later.
            if ((target != null) && (target.PART_image != null))
            {
                target.PART_image.Source = newSource;
            }
        }

        public ImageSource ImageSource
        {
            get { return GetValue(ImageSourceProperty) as ImageSource; }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Width and height default to NaN, which leaves the image free to size itself, as with an
        /// unset Width.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register(
                "ImageWidth",
                typeof(double),
                typeof(HeaderedImageControl),
                new PropertyMetadata(double.NaN, new PropertyChangedCallback(OnImageWidthPropertyChanged)));

        private static void OnImageWidthPropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs args)
        {
            HeaderedImageControl target = dobj as HeaderedImageControl;
            double newWidth = (double)args.NewValue;

            if ((target != null) && (target.PART_image != null))
            {
                target.PART_image.Width = newWidth;
            }
        }

        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register(
                "ImageHeight",
                typeof(double),
                typeof(HeaderedImageControl),
                new PropertyMetadata(double.NaN, new PropertyChangedCallback(OnImageHeightPropertyChanged)));

        private static void OnImageHeightPropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs args)
        {
            HeaderedImageControl target = dobj as HeaderedImageControl;
            double newHeight = (double)args.NewValue;

            if ((target != null) && (target.PART_image != null))
            {
                target.PART_image.Height = newHeight;
            }
        }

        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Looked up again each time a template is applied, so a replaced template also
            // receives the current values.
            PART_image = GetTemplateChild("PART_image") as Image;

            PART_image.Source = ImageSource;
            PART_image.Width = ImageWidth;
            PART_image.Height = ImageHeight;
        }
    }
}
