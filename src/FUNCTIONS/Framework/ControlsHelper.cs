/*
 * WPF helpers that search the visual tree, force a repaint after a skin's background medium is
 * started, and cap oversized fonts. The tree search is lazy and recursive, so matches are produced
 * in pre-order and only as far as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DorsaVio.Functions
{
    public static class ControlsHelper
    {
        /// <summary>
        /// Pairs a display text with an arbitrary value; ToString returns the text, so controls
        /// that show items as strings display it.
        /// </summary>
        public class ComboBoxItem
        {
            public string Text { get; set; }
            public object Value { get; set; }
            public override string ToString() { return Text; }
        }

        public static IEnumerable<T> _findVisualChildren<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            if (dependencyObject != null)
            {
                // Each child is yielded before its own descendants. Visual children exist only
                // after templates have been applied, so calling this before the element has loaded
                // may find nothing.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(dependencyObject, i);
                    if (child is T)
                    {
                        yield return (T)child;
                    }
                    foreach (T childOfChild in _findVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        // Zeigt und startet das Hintergrund-Medium, falls der Skin eines gesetzt hat, und zeichnet das Fenster neu
        public static void _refreshWindowWithBackgroundMedia(Window window, MediaElement mediaElement)
        {
            try
            {
                if (mediaElement != null && mediaElement.Source != null)
                {
                    mediaElement.Opacity = 1;
                    mediaElement.Play();
                }
                // A synchronous Invoke of an empty delegate at Render priority returns only after
                // the queued work at that priority or higher has run, so the window is drawn now
                // rather than later.
                window.Dispatcher.Invoke(RunTime._emptyDelegate, DispatcherPriority.Render);
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("ControlsHelper", "_refreshWindowWithBackgroundMedia", ex);
            }
        }

        // Schriftgrößen über maxFontSize fallen auf fontSize zurück
        public static void _setTextBlockMaxFontSize(TextBlock textBlock, int maxFontSize, int fontSize)
        {
            // Example: with maxFontSize 20 and fontSize 14, a size of 24 drops to 14 and a size of
            // 20 stays. The fallback size itself is not checked against the maximum.
            if (textBlock != null && textBlock.FontSize > maxFontSize) textBlock.FontSize = fontSize;
        }

        public static void _setTextBoxMaxFontSize(TextBox textBox, int maxFontSize, int fontSize)
        {
            if (textBox != null && textBox.FontSize > maxFontSize) textBox.FontSize = fontSize;
        }
    }
}
