// Stand-in for XamlAnimatedGif.dll, an outside library no package registry serves: the attached
// behaviour PlayWindow uses to play an animated GIF in an Image. SetSourceUri decodes the GIF
// (see Animator) and raises the attached Loaded event; the animator raises AnimationCompleted when
// its frames have played once.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://github.com/XamlAnimatedGif/XamlAnimatedGif", "XamlAnimatedGif")]

namespace XamlAnimatedGif
{
    /// <summary>
    /// Handler of AnimationBehavior.AnimationCompleted.
    /// </summary>
    public delegate void AnimationCompletedEventHandler(DependencyObject d, AnimationCompletedEventArgs e);

    /// <summary>
    /// Arguments of AnimationBehavior.AnimationCompleted.
    /// </summary>
    public class AnimationCompletedEventArgs : RoutedEventArgs
    {
        public AnimationCompletedEventArgs(object source) : base(AnimationBehavior.AnimationCompletedEvent, source)
        {
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((AnimationCompletedEventHandler)genericHandler)((DependencyObject)genericTarget, this);
        }
    }

    /// <summary>
    /// Attached GIF animation for an Image.
    /// </summary>
    public static class AnimationBehavior
    {
        private static readonly DependencyProperty AnimatorProperty = DependencyProperty.RegisterAttached("Animator", typeof(Animator), typeof(AnimationBehavior));

        /// <summary>
        /// Raised on the Image when the GIF of SetSourceUri has been decoded and shown.
        /// </summary>
        public static readonly RoutedEvent LoadedEvent = EventManager.RegisterRoutedEvent("Loaded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AnimationBehavior));

        /// <summary>
        /// Raised on the Image when the animation has played to its last frame.
        /// </summary>
        public static readonly RoutedEvent AnimationCompletedEvent = EventManager.RegisterRoutedEvent("AnimationCompleted", RoutingStrategy.Bubble, typeof(AnimationCompletedEventHandler), typeof(AnimationBehavior));

        public static void AddLoadedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            ((UIElement)d).AddHandler(LoadedEvent, handler);
        }

        public static void AddAnimationCompletedHandler(DependencyObject d, AnimationCompletedEventHandler handler)
        {
            ((UIElement)d).AddHandler(AnimationCompletedEvent, handler);
        }

        /// <summary>
        /// The animator of the GIF the Image shows; null when none is set or the GIF has a single
        /// frame (it is then shown as a still image).
        /// </summary>
        public static Animator GetAnimator(DependencyObject obj)
        {
            return (Animator)obj.GetValue(AnimatorProperty);
        }

        /// <summary>
        /// Shows the GIF at uri in the Image (obj) with its first frame, paused, and raises Loaded;
        /// null clears the Image. The previous animator is disposed. A file that is not a GIF
        /// throws from the decoder.
        /// </summary>
        public static void SetSourceUri(DependencyObject obj, Uri value)
        {
            Image image = (Image)obj;
            Animator previous = GetAnimator(image);
            if (previous != null)
            {
                previous.Dispose();
                image.ClearValue(AnimatorProperty);
            }
            image.Source = null;
            if (value == null)
            {
                return;
            }
            Animator animator = new Animator(image, value);
            if (animator.FrameCount > 1)
            {
                image.SetValue(AnimatorProperty, animator);
            }
            image.RaiseEvent(new RoutedEventArgs(LoadedEvent, image));
        }
    }
}
