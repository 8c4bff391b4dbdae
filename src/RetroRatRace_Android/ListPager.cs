/*
 * Shows a list of strings through a fixed set of ListItem rows, one page at a time. firstIndex is
 * the entry shown in the first row, and Populate copies the page into the rows, hiding rows past
 * the end and enabling an arrow button only when a page exists in that direction. The arrow
 * buttons and the rows' up/down navigation all call the same paging handlers.
 */
using System.Collections.Generic;

internal class ListPager
{
    private ArrowButton previousButton;

    private ArrowButton nextButton;

    private int firstIndex;

    private List<ListItem> items = new List<ListItem>();

    private List<string> entries = new List<string>();

    /// <summary>
    /// listItems must be non-empty and ordered top to bottom: the first and last rows give the
    /// vertical span, and the buttons sit left and right of the first row, centered on it. Example:
    /// rows from y 100 to a last row at 200 with height 50 span 150, so a button 30 high sits at y
    /// 160.
    /// </summary>
    public ListPager(ArrowButton previousButton, ArrowButton nextButton, ListItem[] listItems)
    {
        this.previousButton = previousButton;
        this.nextButton = nextButton;

        this.previousButton.Pressed += new ChildWidget.WidgetHandler(this.PageBack);
        this.nextButton.Pressed += new ChildWidget.WidgetHandler(this.PageForward);

        float listHeight;
        foreach (ListItem item in listItems)
        {
            this.items.Add(item);
            item.NavigateUp += new ChildWidget.WidgetHandler(this.PageBack);
            item.NavigateDown += new ChildWidget.WidgetHandler(this.PageForward);
        }

        listHeight = this.items[listItems.Length - 1].OffsetY + this.items[listItems.Length - 1].Height - this.items[0].OffsetY;
        this.previousButton.SetPosition(
            this.items[0].OffsetX - this.previousButton.Width,
            this.items[0].OffsetY + (listHeight - this.previousButton.Height) / 2f);
        this.nextButton.SetPosition(
            this.items[0].OffsetX + this.items[0].Width,
            this.items[0].OffsetY + (listHeight - this.nextButton.Height) / 2f);
    }

    public void Reset()
    {
        this.entries = new List<string>();
        this.firstIndex = 0;

        this.Populate(true);
    }

    public void Add(string entry)
    {
        this.entries.Add(entry);

        // Adding keeps the current page and selection; only Reset and paging clear the selection.
        this.Populate(false);
    }

    public void AddRange(List<string> newEntries)
    {
        foreach (string entry in newEntries)
        {
            this.entries.Add(entry);
        }

        this.Populate(false);
    }

    public void SetEntries(List<string> newEntries)
    {
        this.Reset();
        this.AddRange(newEntries);
    }

    private void Populate(bool clearSelection)
    {
        if (clearSelection)
        {
            this.items[0].ClearFollowing();
        }

        for (int i = 0; i < this.items.Count; i++)
        {
            int index = this.firstIndex + i;
            if (index >= 0 && index < this.entries.Count)
            {
                this.items[i].SetText(this.entries[index]);
                this.items[i].IsVisible = true;
            }
            else
            {
                this.items[i].SetText("");
                this.items[i].IsVisible = false;
            }
        }

        // Example: 3 rows and 7 entries; paging forward gives firstIndex 3 and then 6, where one
        // row shows entry 6, two rows are hidden and next is disabled because 9 is not below 7.
        this.previousButton.IsEnabled = this.firstIndex > 0;
        this.nextButton.IsEnabled = this.firstIndex + this.items.Count < this.entries.Count;
    }

    private void PageBack(ChildWidget widget)
    {
        // Checking the button state makes navigating past the first or last page a no-op.
        if (!this.previousButton.IsEnabled)
        {
            return;
        }

        this.firstIndex -= this.items.Count;
        if (this.firstIndex < 0)
        {
            this.firstIndex = 0;
        }

        this.Populate(true);
        // Focus moves to the first row through the parent of whichever widget raised the event.
        widget.Parent.SetFocus(this.items[0], false);
    }

    private void PageForward(ChildWidget widget)
    {
        if (!this.nextButton.IsEnabled)
        {
            return;
        }

        this.firstIndex += this.items.Count;
        this.Populate(true);
        widget.Parent.SetFocus(this.items[0], false);
    }
}
