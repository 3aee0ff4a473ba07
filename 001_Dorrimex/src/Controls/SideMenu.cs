/*
 * A ListBox that switches between a narrow and a wide width. Toggling IsExpanded, either from code
 * or from the template's expand button, recomputes the read-only MenuWidth from ExpandedWidth or
 * the fixed collapsed width, and the template binds to it. When the template is applied, the
 * controls queued in AdditionalItems and BottomLineItems are copied into two items controls inside
 * the template. Fill those lists before the template is applied, because they are read only then.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Dorrimex.Controls
{
    [TemplatePart(Name = "PART_ExpandButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_AdditionalItems", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_BottomLineItems", Type = typeof(ItemsControl))]
    public class SideMenu : ListBox
    {
        /// <summary>
        /// Default for ExpandedWidth, the width used for MenuWidth when expanded.
        /// </summary>
        private static double ExpandedMenuWidth = 210;
        /// <summary>
        /// Serves both as MenuWidth's starting value and as the width whenever IsExpanded is false;
        /// no property overrides it.
        /// </summary>
        private static double CollapsedMenuWidth = 48;

        public static readonly DependencyProperty IsExpandableProperty;
        public static readonly DependencyProperty IsExpandedProperty;
        public static readonly DependencyProperty ExpandedWidthProperty;
        public static readonly DependencyPropertyKey MenuWidthPropertyKey;
        public static readonly DependencyProperty MenuWidthProperty;

        public List<Control> AdditionalItems { get; } = new List<Control>();
        public List<Control> BottomLineItems { get; } = new List<Control>();

        public bool IsExpandable
        {
            get => (bool) GetValue(IsExpandableProperty);
            set => SetValue(IsExpandableProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool) GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public double ExpandedWidth
        {
            get => (double) GetValue(ExpandedWidthProperty);
            set => SetValue(ExpandedWidthProperty, value);
        }

        public double MenuWidth
        {
            get => (double) GetValue(MenuWidthProperty);
            private set => SetValue(MenuWidthPropertyKey, value);
        }

        static SideMenu()
        {
            IsExpandableProperty =
                DependencyProperty.Register(nameof(IsExpandable), typeof(bool), typeof(SideMenu));
            IsExpandedProperty = DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(SideMenu),
                new PropertyMetadata(OnIsExpandedChanged));
            ExpandedWidthProperty =
                DependencyProperty.Register(nameof(ExpandedWidth), typeof(double), typeof(SideMenu),
                    new PropertyMetadata(ExpandedMenuWidth));
            // Only this class holds the key, so only it can set MenuWidth. The default of 48
            // matches the collapsed state, because IsExpanded starts out false.
            MenuWidthPropertyKey = DependencyProperty.RegisterReadOnly(nameof(MenuWidth), typeof(double),
                typeof(SideMenu), new PropertyMetadata(CollapsedMenuWidth));
            MenuWidthProperty = MenuWidthPropertyKey.DependencyProperty;
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SideMenu),
                new FrameworkPropertyMetadata(typeof(SideMenu)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // All three parts are required. If any one is missing or has another type, the method
            // returns before it copies items or wires the button.
            if (!(GetTemplateChild("PART_ExpandButton") is ButtonBase btn))
                return;
            if (!(GetTemplateChild("PART_AdditionalItems") is ItemsControl additionalItemsControl))
                return;
            if (!(GetTemplateChild("PART_BottomLineItems") is ItemsControl bottomLineItemsControl))
                return;

            AdditionalItems.ForEach(x => additionalItemsControl.Items.Add(x));
            BottomLineItems.ForEach(x => bottomLineItemsControl.Items.Add(x));

            // SetCurrentValue flips the flag without removing a binding or style setter on
            // IsExpanded.
            btn.Click += (sender, args) => { SetCurrentValue(IsExpandedProperty, !IsExpanded); };
        }

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // With the default ExpandedWidth of 210, expanding sets MenuWidth to 210 and
            // collapsing sets it to 48. The width is computed only here, so a changed
            // ExpandedWidth takes effect at the next toggle.
            if (d is SideMenu menu)
                menu.MenuWidth = menu.IsExpanded ? menu.ExpandedWidth : CollapsedMenuWidth;
        }
    }
}
