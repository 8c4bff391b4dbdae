/// <summary>
/// Edits display settings: a scale slider, a display mode chosen from a paged five-row list, and a
/// quality selector. OnShown takes a snapshot of the current scale and quality and fills the list.
/// Scale and quality changes reach the engine at once. A mode change is applied only by Apply and
/// must then be confirmed in a dialog. Cancel, through Activate, restores the snapshot and returns
/// to the extras menu.
/// </summary>
internal class ItemPickerScreen : GlowButtonBase {
    private LabelElement titleLabel;
    private LabelElement scaleLabel;
    private Slider scaleSlider;
    private ScalableWidget resetScaleButton;
    private EnumSelector modeFilter;
    private const int PageSize = 5;
    private ListItem[] modeItems = new ListItem[PageSize];
    private ListPager modePager;
    private ArrowButton previousButton;
    private ArrowButton nextButton;
    private EnumSelector qualitySelector;
    private LabelElement infoLabel;
    private ScalableWidget applyButton;
    private ScalableWidget cancelButton;
    private Binding confirmDialog;
    private int savedScale;
    private ResultGrade savedQuality;
    public override void OnEnter() {
        base.OnEnter();
        titleLabel = new LabelElement(SkinLayout.Instance.LargeBoxStyle, 59u);
        AddChild(titleLabel, true);
        AddChild(new Divider(SkinLayout.Instance), true);
        scaleLabel = new LabelElement(SkinLayout.Instance, 60u);
        // Height and Size are cut to 0.65 of the skin's default, as for the other small controls
        // on this screen.
        scaleLabel.Height *= 0.65f;
        scaleLabel.Size *= 0.65f;
        AddChild(scaleLabel, true);
        scaleSlider = new Slider(SkinLayout.Instance);
        AddChild(scaleSlider, true);
        resetScaleButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 61u);
        resetScaleButton.Height *= 0.65f;
        resetScaleButton.Size *= 0.65f;
        AddChild(resetScaleButton, true);
        AddChild(new Divider(SkinLayout.Instance), true);
        modeFilter = new EnumSelector(SkinLayout.Instance, 62u);
        // When the native mode is not widescreen, the filter starts at Other and is not added as a
        // child, so the list is built from the Other modes.
        modeFilter.CurrentValue = (GameEngine.Instance.Game.Display.NativeMode.IsWidescreen ? ResultRank.Wide : ResultRank.Other);
        modeFilter.Height *= 0.65f;
        modeFilter.Size *= 0.65f;
        if (GameEngine.Instance.Game.Display.NativeMode.IsWidescreen) {
            AddChild(modeFilter, true);
        }
        for (int i = 0; i < PageSize; i++) {
            modeItems[i] = new ListItem(SkinLayout.Instance);
            modeItems[i].Width *= 0.65f;
            // This centres the narrowed row: with a Width of 400 and a row 300 wide shrunk to 195,
            // OffsetX is (400 - 195) / 2 = 102.5.
            modeItems[i].OffsetX = (Width - modeItems[i].Width) / 2f;
            modeItems[i].Height *= 0.65f;
            modeItems[i].Size *= 0.65f;
            AddChild(modeItems[i], true);
        }
        AddChild(new Divider(SkinLayout.Instance), true);
        previousButton = new ArrowButton(SkinLayout.Instance, 82u);
        AddChild(previousButton, true);
        nextButton = new ArrowButton(SkinLayout.Instance, 83u);
        AddChild(nextButton, true);
        // The pager shows the mode strings in the five rows and turns pages with the two arrow
        // buttons.
        modePager = new ListPager(previousButton, nextButton, modeItems);
        qualitySelector = new EnumSelector(SkinLayout.Instance, 64u);
        qualitySelector.Height *= 0.65f;
        qualitySelector.Size *= 0.65f;
        AddChild(qualitySelector, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        applyButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 65u);
        AddChild(applyButton, true);
        cancelButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 1u);
        AddChild(cancelButton, true);
        confirmDialog = new Binding(SkinLayout.Instance);
        confirmDialog.SetTimeout(7f, 60f);
    }
    public override void OnShown() {
        scaleSlider.Percent = GameEngine.Instance.Game.ScalePercent;
        // Activate restores this snapshot, so edits made since the screen last appeared are undone
        // on cancel.
        savedScale = GameEngine.Instance.Game.ScalePercent;
        RefreshModes();
        qualitySelector.CurrentValue = GameEngine.Instance.Game.Display.Quality;
        savedQuality = GameEngine.Instance.Game.Display.Quality;
        ApplyQuality();
    }
    private void RefreshModes() {
        modePager.Reset();
        // The list is rebuilt from scratch for the current filter, and then the row matching the
        // current mode is selected if it is on the visible page.
        foreach (AspectRatio item in GameEngine.Instance.Game.Display.GetModes((ResultRank)modeFilter.CurrentValue)) {
            modePager.Add(item.ToString());
        }
        SelectCurrentMode();
    }
    private void SelectCurrentMode() {
        string current = GameEngine.Instance.Game.Display.CurrentMode.ToString();
        foreach (ListItem item in modeItems) {
            // Rows are matched by string form, so a mode is found only if AspectRatio.ToString
            // gives identical text for the current mode and the listed one.
            if (item.Text.ToString() == current) {
                item.Select();
            }
        }
    }
    public override void OnSelected(ChildWidget button) {
        if (button == resetScaleButton) {
            GameEngine.Instance.Game.ResetScale();
            scaleSlider.Percent = GameEngine.Instance.Game.ScalePercent;
        } else if (button == previousButton || button == nextButton) {
            // Paging changes the row texts, so the current mode is looked up again on the new
            // page.
            SelectCurrentMode();
        } else if (button == applyButton) {
            ListItem selected = modeItems[0].NextSelected;
            // With no row selected, or with the current mode selected, Apply leaves without the
            // Activate rollback, so scale and quality edits are kept.
            if (selected == null) {
                PushScreen(ComponentHub.Instance.ExtraMenu, false);
            } else if (selected.Text.ToString() == GameEngine.Instance.Game.Display.CurrentMode.ToString()) {
                PushScreen(ComponentHub.Instance.ExtraMenu, false);
            } else {
                GameEngine.Instance.Game.Display.SetMode(new AspectRatio(selected.Text.ToString()));
                // The new mode is set before the dialog asks; the answer then chooses between
                // ConfirmMode and RevertMode.
                confirmDialog.ShowConfirm(this, 63u, 2u, 3u);
            }
        } else if (button == cancelButton) {
            Activate();
        }
    }
    public override void Activate() {
        GameEngine.Instance.Game.ScalePercent = savedScale;
        GameEngine.Instance.Game.Display.Quality = savedQuality;
        PushScreen(ComponentHub.Instance.ExtraMenu, false);
    }
    public override void OnValueChanged(ChildWidget widget) {
        if (widget == scaleSlider) {
            // ScalePercent is an int, so the slider value is truncated; for example, 72.9 becomes
            // 72.
            GameEngine.Instance.Game.ScalePercent = (int)scaleSlider.Percent;
        } else if (widget == modeFilter) {
            RefreshModes();
        } else if (widget == qualitySelector) {
            GameEngine.Instance.Game.Display.Quality = (ResultGrade)qualitySelector.CurrentValue;
            ApplyQuality();
        }
    }
    public override void OnDialogResult(Binding dialog) {
        if (dialog == confirmDialog) {
            GameEngine.Instance.Game.Display.ConfirmMode();
            PushScreen(ComponentHub.Instance.ExtraMenu, false);
        }
    }
    public override void OnDialogCancelled(Binding dialog) {
        if (dialog == confirmDialog) {
            // After the mode is reverted the screen stays open, so another mode can be tried.
            GameEngine.Instance.Game.Display.RevertMode();
        }
    }
    private void ApplyQuality() {
    }
}
