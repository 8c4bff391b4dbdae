/// <summary>
/// One row of a single-selection list. A group is the run of consecutive ListItem children of the
/// same parent that contains this item; FindGroupStart finds where the run begins, and every group
/// walk stops at the first child that is not a ListItem. Selecting clears the group first, so these
/// methods leave at most one item in the group selected, and activating an unselected item selects
/// it and reports the change to the parent.
/// </summary>
internal class ListItem : ScalableWidget
{
    private bool isSelected;
    private int index;
    private Rgba selectedColor;

    public ListItem(PanelLayout2 layout) : this(layout.SelectionStyle, TextTable.DefaultId)
    {
    }

    public ListItem(PanelLayout2 layout, uint id) : this(layout.SelectionStyle, id)
    {
    }

    public ListItem(PanelLayout2.SelectionSpec style) : this(style, TextTable.DefaultId)
    {
    }

    public ListItem(PanelLayout2.SelectionSpec style, uint id) : base(style, id)
    {
        this.isSelected = false;
        this.index = 0;
        this.selectedColor = style.SelectedColor;
    }

    public Rgba SelectedColor
    {
        get { return this.selectedColor; }
        set { this.selectedColor = value; }
    }

    public int Index
    {
        get { return this.index; }
        set { this.index = value; }
    }

    /// <summary>
    /// Clears every item in this item's group from the group start onward, including items before
    /// this one; it does nothing without a parent.
    /// </summary>
    public void ClearFollowing()
    {
        if (this.Parent == null)
        {
            return;
        }

        uint? start = this.FindGroupStart();
        if (!start.HasValue)
        {
            return;
        }

        for (uint i = start.Value; i < this.Parent.ChildCount; i++)
        {
            ListItem item = this.Parent.GetChild(i) as ListItem;
            if (item == null)
            {
                return;
            }

            item.isSelected = false;
        }
    }

    public void Select()
    {
        this.ClearFollowing();
        this.isSelected = true;
    }

    /// <summary>
    /// Selects the group member whose Index equals index, not the member at that position; if none
    /// matches, the group ends up with nothing selected.
    /// </summary>
    public void SelectIndex(int index)
    {
        this.ClearFollowing();
        if (this.Parent == null)
        {
            return;
        }

        uint? start = this.FindGroupStart();
        if (!start.HasValue)
        {
            return;
        }

        for (uint i = start.Value; i < this.Parent.ChildCount; i++)
        {
            ListItem item = this.Parent.GetChild(i) as ListItem;
            if (item == null)
            {
                return;
            }

            if (item.Index == index)
            {
                item.isSelected = true;
                return;
            }
        }
    }

    public bool IsSelected
    {
        get { return this.isSelected; }
    }

    /// <summary>
    /// Returns the first selected item of the group, or null when none is selected or there is no
    /// parent.
    /// </summary>
    public ListItem NextSelected
    {
        get
        {
            if (this.Parent == null)
            {
                return null;
            }

            uint? start = this.FindGroupStart();
            if (!start.HasValue)
            {
                return null;
            }

            for (uint i = start.Value; i < this.Parent.ChildCount; i++)
            {
                ListItem item = this.Parent.GetChild(i) as ListItem;
                if (item == null)
                {
                    return null;
                }

                if (item.isSelected)
                {
                    return item;
                }
            }

            return null;
        }
    }

    public override void Draw(WidgetContainer container, ISpriteBatch batch, float x, float y, float hover)
    {
        Rgba drawColor;
        // The selection color replaces hover blending entirely; the disabled tint still applies
        // after either.
        if (this.IsSelected)
        {
            drawColor = this.SelectedColor;
        }
        else
        {
            drawColor = this.Color;
            if (hover > 0f)
            {
                drawColor = drawColor.LerpPercent(this.Overlay, hover);
            }
        }

        if (!this.IsEnabled)
        {
            drawColor = this.ToDisabledColor(drawColor);
        }

        batch.DrawWrappedText(this.TextId, this.ScaledWidth(hover), x, y, this.Width, this.Height, this.Text, this.Alignment, this.Font, drawColor.ScaleAlphaPercent(container.TransitionPercent), false, new float?(this.Spacing));
    }

    internal override void Activate()
    {
        base.Activate();
        // Activating an already selected item does nothing beyond the base behavior and raises no
        // change.
        if (this.isSelected)
        {
            return;
        }

        this.Select();
        if (this.Parent == null)
        {
            return;
        }

        this.Parent.OnValueChanged(this);
    }

    /// <summary>
    /// Example: with children [label, item, item, item] and this at position 3, the walk back stops
    /// at the label at 0 and returns 1; if the run reaches position 0 it returns 0, and it returns
    /// null when this is not among the parent's children.
    /// </summary>
    private uint? FindGroupStart()
    {
        if (this.Parent == null)
        {
            return null;
        }

        for (uint i = 0u; i < this.Parent.ChildCount; i++)
        {
            if ((object)this.Parent.GetChild(i) == (object)this)
            {
                // Counting down with a != 0 check keeps the unsigned index from wrapping below
                // zero.
                while (i != 0u)
                {
                    i--;
                    if (!(this.Parent.GetChild(i) is ListItem))
                    {
                        return i + 1u;
                    }
                }

                return 0u;
            }
        }

        return null;
    }
}
