using System;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Extended
{
    /// <summary>
    /// Stacks <see cref="C1AccordionItem"/> expanders in a <see cref="C1AccordionPanel"/>; expanding
    /// one item collapses the others.
    /// </summary>
    public class C1Accordion : ItemsControl
    {
        /// <summary>
        /// Identifies the <see cref="ExpandDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandDirectionProperty =
            DependencyProperty.Register("ExpandDirection", typeof(C1ExpandDirection), typeof(C1Accordion),
                new PropertyMetadata(C1ExpandDirection.Down, (d, e) => ((C1Accordion)d).OnExpandDirectionChanged()));

        /// <summary>
        /// Identifies the <see cref="Fill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(bool), typeof(C1Accordion), new PropertyMetadata(true));

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Accordion"/> class.
        /// </summary>
        public C1Accordion()
        {
            DefaultStyleKey = typeof(C1Accordion);
        }

        /// <summary>
        /// Gets or sets the direction in which the items expand (and the panel stacks them).
        /// </summary>
        public C1ExpandDirection ExpandDirection
        {
            get { return (C1ExpandDirection)GetValue(ExpandDirectionProperty); }
            set { SetValue(ExpandDirectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether an expanded item fills the space that the collapsed items leave.
        /// </summary>
        public bool Fill
        {
            get { return (bool)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1AccordionItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1AccordionItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var accordionItem = (C1AccordionItem)element;
            accordionItem.ExpandDirection = ExpandDirection;
            accordionItem.IsExpandedChanged += OnItemIsExpandedChanged;
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            ((C1AccordionItem)element).IsExpandedChanged -= OnItemIsExpandedChanged;
            base.ClearContainerForItemOverride(element, item);
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1Accordion)) ?? base.OnCreateAutomationPeer();
        }

        private void OnItemIsExpandedChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            if (!e.NewValue)
                return;
            foreach (var item in Items)
            {
                var other = ItemContainerGenerator.ContainerFromItem(item) as C1AccordionItem;
                if (other != null && other != sender)
                    other.IsExpanded = false;
            }
        }

        private void OnExpandDirectionChanged()
        {
            foreach (var item in Items)
            {
                var container = ItemContainerGenerator.ContainerFromItem(item) as C1AccordionItem;
                if (container != null)
                    container.ExpandDirection = ExpandDirection;
            }
        }
    }
}
