/*
 * Reworks a CustomEntry's text on each change. Input longer than Mask is trimmed, each character
 * held in positions is inserted at its index where the text differs, and the cursor moves to the
 * end. Setting Mask rebuilds positions, which is null for a null or empty mask and then turns all
 * handling off.
 */
using System.Collections.Generic;
using DordeVan.Mobile.Maui.Controls;

namespace Velveno.Hunter.Behaviors;

/// <inheritdoc />
public class MaskedBehavior : Behavior<CustomEntry>
{
    private string mask = "";
    private Dictionary<int, char> positions;

    public string Mask
    {
       get
       {
          return this.mask;
       }
       set
       {
          this.mask = value;
          this.SetPositions();
       }
    }

    /// <inheritdoc />
    protected override void OnAttachedTo(CustomEntry bindable)
    {
        bindable.TextChanged += OnEntryTextChanged;
        base.OnAttachedTo(bindable);
    }

    /// <inheritdoc />
    protected override void OnDetachingFrom(CustomEntry bindable)
    {
        bindable.TextChanged -= OnEntryTextChanged;
        base.OnDetachingFrom(bindable);
    }

    private void SetPositions()
    {
        if (string.IsNullOrEmpty(this.Mask))
        {
            this.positions = null;
        }
        else
        {
            this.positions = new Dictionary<int, char>();
        }
    }

    private void OnEntryTextChanged(object sender, System.EventArgs args)
    {
        Entry entry = sender as Entry;
        if (entry == null)
            return;

        var text = entry.Text;

        if (string.IsNullOrWhiteSpace(text) || this.positions == null)
          return;

        // With a mask of length 5, the text "123456" becomes "12345". Setting Text raises
        // TextChanged again, so the handler runs once more on the shorter text.
        if (text.Length > this.mask.Length)
        {
            entry.Text = text.Remove(text.Length - 1);
            return;
        }

        foreach (var position in positions)
        {
            // A position is checked only when the text reaches it: key 2 needs a length of 3 or
            // more.
            if (text.Length >= position.Key+1)
            {
                string c = position.Value.ToString();
                var match = text.Substring(position.Key, 1);
                if (match != c)
                    text = text.Insert(position.Key, c);
            }
        }

        entry.Text = text;
        entry.CursorPosition = entry.Text.Length;

    }
}
