/*
 * Lets the user edit a collection of event triggers for an object type. Each time the window is
 * activated, it lists every public static RoutedEvent field of ObjectType, inherited ones
 * included, sorted by name, and lists the triggers already in Triggers. Adding wraps the selected
 * field's routed event in a new EventTrigger and appends it. Removing deletes the selected
 * trigger. Both refresh the used list, and ObjectType and Triggers must be set before activation
 * because the refresh reads them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Aurora.Interfaces;

namespace Aurora.Designer.Dialogs
{
    /// <summary>
    /// Interaction logic for TriggersDialog.xaml
    /// </summary>
    public partial class TriggersDialog : Window
    {
        public TriggerCollection Triggers = null;
        public Type ObjectType = null;
        public IAuroraDesigner AuroraDesigner = null;

        public TriggersDialog()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            btnAddTrigger.Click += new RoutedEventHandler(btnAddTrigger_Click);
            btnRemoveTrigger.Click += new RoutedEventHandler(btnRemoveTrigger_Click);
        }

        void btnAddTrigger_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem selItem = lbAvailTriggers.SelectedItem as ListBoxItem;

            if (selItem == null)
                return;

            FieldInfo info = selItem.Tag as FieldInfo;
            EventTrigger trigger = new EventTrigger();

            // The field is static, so the instance passed to GetValue is ignored and only the
            // stored RoutedEvent is read.
            trigger.RoutedEvent = info.GetValue(new FrameworkElement()) as RoutedEvent;

            Triggers.Add(trigger);
            UpdateUsedTriggers();
        }

        void btnRemoveTrigger_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem selItem = lbUsedTriggers.SelectedItem as ListBoxItem;

            // With nothing selected, the click removes nothing.
            if (selItem == null)
                return;

            Triggers.Remove(selItem.Tag as EventTrigger);
            UpdateUsedTriggers();
        }

        /// <summary>
        /// Both lists are rebuilt on every activation, not just the first, so they reflect the
        /// current ObjectType and Triggers.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            UpdateAvailTriggers();
            UpdateUsedTriggers();
        }

        void UpdateAvailTriggers()
        {
            lbAvailTriggers.Items.Clear();

            // Keying by field name makes the enumeration below yield the fields alphabetically.
            System.Collections.SortedList info = new System.Collections.SortedList();

            FieldInfo[] infos = ObjectType.GetFields(BindingFlags.Public
                                                        | BindingFlags.Static
                                                        | BindingFlags.FlattenHierarchy);

            foreach (FieldInfo i in infos)
            {
                if (i.FieldType == typeof(RoutedEvent))
                    info.Add(i.Name, i);
            }

            foreach (System.Collections.DictionaryEntry item in info)
            {
                ListBoxItem lbi = CreateListBoxItemForTrigger(item.Value as FieldInfo);
                lbAvailTriggers.Items.Add(lbi);
            }
        }

        ListBoxItem CreateListBoxItemForTrigger(FieldInfo info)
        {
            ListBoxItem item = new ListBoxItem();
            item.Content = info.Name;
            item.Tag = info;
            return item;
        }

        void UpdateUsedTriggers()
        {
            lbUsedTriggers.Items.Clear();

            foreach (EventTrigger et in Triggers)
            {
                ListBoxItem item = new ListBoxItem();
                // A routed event's name usually lacks the field's suffix, so Click is shown as
                // ClickEvent, matching the available list.
                item.Content = et.RoutedEvent.Name + "Event";
                // The trigger itself is kept in Tag so removal can hand it straight to
                // Triggers.Remove.
                item.Tag = et;
                lbUsedTriggers.Items.Add(item);
            }
        }
    }
}
