/*
 * Lists up to five profiles as selectable rows and offers load, new, rename, delete and, when the
 * settings allow it, exit. RefreshSlots fills the rows from the engine's profile table by index.
 * The selected row's text is the profile name every action uses, and an empty string stands for no
 * selection. Load, new and rename open other screens, while delete and exit ask for confirmation
 * first. A failed load is logged and reported without leaving the menu.
 */
using System;

internal class SaveSlotMenu : GlowButtonBase {
    private const uint SlotCount = 5u;
    private LabelElement titleLabel;
    private ListItem[] slotItems;
    private ScalableWidget loadButton;
    private ScalableWidget newButton;
    private ScalableWidget editButton;
    private ScalableWidget deleteButton;
    private ScalableWidget exitButton;
    private Binding deleteConfirm;
    private Binding messageDialog;
    private Binding exitConfirm;
    public override void OnEnter() {
        titleLabel = new LabelElement(SkinLayout.Instance.SmallBoxStyle, 6u);
        AddChild(titleLabel, true);
        AddChild(new Divider(SkinLayout.Instance), true);
        slotItems = new ListItem[SlotCount];
        for (uint index = 0u; index < SlotCount; index++) {
            slotItems[index] = new ListItem(SkinLayout.Instance);
            AddChild(slotItems[index], true);
        }
        AddChild(new Divider(SkinLayout.Instance), true);
        loadButton = new ScalableWidget(SkinLayout.Instance, 0u);
        AddChild(loadButton, true);
        newButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 8u);
        AddChild(newButton, true);
        editButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 9u);
        AddChild(editButton, true);
        deleteButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 10u);
        AddChild(deleteButton, true);
        // When this is false, exitButton stays null and the exit branch in OnSelected is never
        // taken.
        if (GameEngine.Instance.Settings.HasExitButton) {
            exitButton = new ScalableWidget(SkinLayout.Instance, 36u);
            AddChild(exitButton, true);
        }
        deleteConfirm = new Binding(SkinLayout.Instance);
        messageDialog = new Binding(SkinLayout.Instance);
        exitConfirm = new Binding(SkinLayout.Instance);
        RefreshSlots("");
    }
    public override void OnShown() {
        // Focus starts on new when there are no profiles, since load would only report that
        // nothing is selected.
        if (GameEngine.Instance.Profiles.Count == 0) {
            SetFocus(newButton, false);
        } else {
            SetFocus(loadButton, false);
        }
    }
    public void RefreshSlots(string name) {
        slotItems[0].ClearFollowing();
        IResourceTable table = GameEngine.Instance.Profiles;
        for (uint index = 0u; index < SlotCount; index++) {
            // Every row gets text id 7 first; filled rows then replace it with a profile name, so
            // only empty rows keep it.
            slotItems[index].SetTextId(7u);
            // Profiles from index 5 onward are not shown, and rows from table.Count onward are
            // disabled.
            if (index < table.Count) {
                slotItems[index].SetText(table.GetNameById(index));
                slotItems[index].IsEnabled = true;
                // Each row whose text equals name is selected.
                if (slotItems[index].Text.ToString() == name) {
                    slotItems[index].Select();
                }
            } else {
                slotItems[index].IsEnabled = false;
            }
        }
    }
    public override void Activate() {
    }
    public override void OnSelected(ChildWidget button) {
        if (button == loadButton) {
            if (GetSelectedName() == "") {
                messageDialog.ShowMessage(this, 11u, 0u);
            } else {
                LoadSlot(GetSelectedName());
            }
        } else if (button == newButton) {
            // Creating is refused once five or more profiles exist, which matches the number of
            // rows.
            if (GameEngine.Instance.Profiles.Count >= SlotCount) {
                messageDialog.ShowMessage(this, 17u, 0u);
            } else {
                PushScreen(ComponentHub.Instance.CreateFolderPanel, false);
                // The prefill is set after the panel is pushed: empty for a new profile, and the
                // selected name for a rename.
                ComponentHub.Instance.CreateFolderPanel.SetPrefill("");
            }
        } else if (button == editButton) {
            if (GetSelectedName() == "") {
                messageDialog.ShowMessage(this, 11u, 0u);
            } else {
                PushScreen(ComponentHub.Instance.RenameFolderPanel, false);
                ComponentHub.Instance.RenameFolderPanel.SetPrefill(GetSelectedName());
            }
        } else if (button == deleteButton) {
            if (GetSelectedName() == "") {
                messageDialog.ShowMessage(this, 11u, 0u);
            } else {
                deleteConfirm.ShowConfirm(this, 12u, 2u, 3u);
            }
        } else if (button == exitButton) {
            exitConfirm.ShowConfirm(this, 39u, 2u, 3u);
        }
    }
    public override void OnDeselected(ChildWidget widget) {
        // Deselecting a slot row loads the profile named by its text; the loop stops at the first
        // row that matches the widget.
        for (uint i = 0u; i < SlotCount; i++) {
            if (widget == slotItems[i]) {
                LoadSlot(slotItems[i].Text.ToString());
                break;
            }
        }
    }
    public override void OnDialogResult(Binding dialog) {
        if (dialog == deleteConfirm) {
            // The selection is read again when the dialog answers, and if it is gone by then,
            // nothing is deleted.
            if (GetSelectedName() == "") {
                return;
            }
            if (GameEngine.Instance.Profiles.Delete(GetSelectedName())) {
                // The rows are rebuilt with no name to select, since the deleted profile's row is
                // gone.
                RefreshSlots("");
            } else {
                messageDialog.ShowMessage(this, 14u, 0u);
            }
        } else if (dialog == exitConfirm) {
            GameEngine.Instance.Resume();
        }
    }
    private string GetSelectedName() {
        ListItem selected = slotItems[0].NextSelected;
        if (selected == null) {
            return "";
        } else {
            return selected.Text.ToString();
        }
    }
    private void LoadSlot(string name) {
        // Any exception from Load is logged with its message and reported in a dialog, and the
        // menu stays open; only a load that returns normally moves to the results screen.
        try {
            GameEngine.Instance.Profiles.Load(name);
        } catch (Exception ex) {
            GameEngine.Instance.Log.Log(ex.Message);
            messageDialog.ShowMessage(this, 20u, 0u);
            return;
        }
        PushScreen(ComponentHub.Instance.ResultsScreen, false);
    }
}
