/*
 * Keeps an Entry limited to ASCII letters and digits by handling TextChanged between attach and
 * detach, and restoring the previous text whenever an edit brings in any other character.
 */
using System.Text.RegularExpressions;

namespace AppUi.UserCtl
{
    public class AlphanumericBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            Entry entry = (Entry)sender;

            // Empty text is let through, so clearing the field never reverts.
            if (string.IsNullOrEmpty(args.NewTextValue))
                return;

            Regex regex = new Regex("^[a-zA-Z0-9]*$");
            if (regex.IsMatch(args.NewTextValue))
                return;

            // Writing Text raises TextChanged again with the restored value, so typing "ab-" sets
            // "ab", which matches the pattern and returns without another revert.
            entry.Text = args.OldTextValue ?? string.Empty; 
        }
    }
}
