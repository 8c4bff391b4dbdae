/*
 * Base for a map. It holds three collections (wires, lines, entities) and header values: title,
 * camera target, level time and medal times. It loads these from XML map text and saves them back.
 * Map text is looked up first in the writable files folder, then in built-in assets, except for
 * Custom maps. Loading reads the header attributes, creates one entity per child element, and can
 * follow include lines recursively. Setters and OnPropertyChanged raise the modified flag, and
 * Load and Save clear it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

abstract class Level
{
    public enum LevelId
    {
        First,
        Second,
        Custom,
    }

    public delegate void Callback();

    protected const string MapFolder = "maps";
    protected const string MapExtension = ".xml";
    protected const string MapElement = "map";
    protected const string TitleKey = "title";
    protected const string CameraTargetKey = "cameratarget";
    protected const string LevelTimeKey = "leveltime";
    protected const string GoldTimeKey = "goldtime";
    protected const string SilverTimeKey = "silvertime";
    protected const string BronzeTimeKey = "bronzetime";
    /// <summary>
    /// Stops a map that includes itself, directly or through others, from recursing forever.
    /// Top-level includes load at depth 1, so the ninth nested level throws.
    /// </summary>
    private const uint MaxIncludeDepth = 8u;

    private EntityGroup entities;
    private LineSet lines;
    private WireNetwork wires;
    /// <summary>
    /// Include names collected by Load. They are kept when includes are not expanded, so Save
    /// writes them back.
    /// </summary>
    private List<string> includes = new List<string>();

    private string title = "";
    private uint cameraTarget;
    private float levelTime;
    private float goldTime;
    private float silverTime;
    private float bronzeTime;
    private bool isModified;

    protected Level()
    {
        // Each collection gets this level as its owner.
        entities = new EntityGroup(this);
        lines = new LineSet(this);
        wires = new WireNetwork(this);
    }

    #region Map files

    protected static string GetFolder(LevelId id)
    {
        // For example, LevelId.First gives "maps/First".
        return MapFolder + "/" + id.ToString();
    }

    private static string GetFileName(string name)
    {
        return name + MapExtension;
    }

    private static bool IsMapFile(string path)
    {
        return path.EndsWith(MapExtension, StringComparison.OrdinalIgnoreCase);
    }

    private static bool ExistsInFiles(LevelId id, string name)
    {
        // Compares file names case-insensitively, so "Intro.XML" matches the name "intro".
        foreach (string file in Services.FileSystem.ListFilesAt(GetFolder(id), "*" + MapExtension, false))
        {
            if (string.Equals(Path.GetFileName(file), GetFileName(name), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    private static bool ExistsInAssets(LevelId id, string name)
    {
        // Custom maps are never looked for in assets.
        return id != LevelId.Custom && Services.Input.FileExists(GetFolder(id) + "/" + GetFileName(name));
    }

    public static bool MapExists(LevelId id, string name)
    {
        // A null or blank name counts as missing without touching storage.
        if (name == null || name.Trim() == "")
        {
            return false;
        }
        return ExistsInFiles(id, name) || ExistsInAssets(id, name);
    }

    public static List<string> ListMaps(LevelId id)
    {
        List<string> names = new List<string>();
        foreach (string file in Services.FileSystem.ListFilesAt(GetFolder(id), "*" + MapExtension, false))
        {
            // Files-folder names are added first, so a map present in both places is listed once.
            if (IsMapFile(file) && !names.Contains(Path.GetFileNameWithoutExtension(file)))
            {
                names.Add(Path.GetFileNameWithoutExtension(file));
            }
        }
        if (id != LevelId.Custom)
        {
            foreach (string file in Services.Input.ListFiles(GetFolder(id), false))
            {
                if (IsMapFile(file) && !names.Contains(Path.GetFileNameWithoutExtension(file)))
                {
                    names.Add(Path.GetFileNameWithoutExtension(file));
                }
            }
        }
        // The final order is alphabetical ignoring case, whatever the source of each name.
        names.Sort(StringComparer.OrdinalIgnoreCase);
        return names;
    }

    public static string GetTitle(LevelId id)
    {
        switch (id)
        {
            case LevelId.First:
                return "Main maps";
            case LevelId.Second:
                return "Bonus maps";
            default:
                return "Custom maps";
        }
    }

    public static string GetDisplayName(string name)
    {
        // For example, "level_two " becomes "LEVEL TWO".
        return name.Replace('_', ' ').Trim().ToUpper(CultureInfo.InvariantCulture);
    }

    // A map saved from the editor (files folder) is read before the built-in one (assets).
    private static string ReadMapText(LevelId id, string name)
    {
        // An edited copy saved under a built-in map's name takes precedence over the asset.
        if (ExistsInFiles(id, name))
        {
            using (StreamReader reader = Services.FileSystem.OpenReadAt(GetFolder(id), GetFileName(name)))
            {
                return reader.ReadToEnd();
            }
        }
        if (ExistsInAssets(id, name))
        {
            using (StreamReader reader = Services.Input.OpenRead(GetFolder(id) + "/" + GetFileName(name)))
            {
                return reader.ReadToEnd();
            }
        }
        // Null means the map was found in neither place; Load decides whether that is an error.
        return null;
    }

    #endregion

    #region Loading

    protected void Load(LevelId id, string name, bool mustExist, bool expandIncludes, Dictionary<string, string> variables)
    {
        string text = ReadMapText(id, name);
        if (text == null)
        {
            // When the map may be absent, nothing changes, including the modified flag.
            if (!mustExist)
            {
                return;
            }
            throw new EntityDefinitionException(string.Format("Map '{0}' was not found.", name));
        }
        // Include names are appended to the field before the header is read.
        XmlElement root = ParseMap(name, text, includes);
        title = root.GetAttribute(TitleKey);
        // The camera target is stored as a float attribute and truncated to uint; a missing
        // attribute gives 0.
        cameraTarget = (uint)ReadHeaderFloat(name, root, CameraTargetKey);
        levelTime = ReadHeaderFloat(name, root, LevelTimeKey);
        goldTime = ReadHeaderFloat(name, root, GoldTimeKey);
        silverTime = ReadHeaderFloat(name, root, SilverTimeKey);
        bronzeTime = ReadHeaderFloat(name, root, BronzeTimeKey);
        // Entities of this map are added before those of its includes.
        LoadEntities(id, name, root, variables);
        if (expandIncludes)
        {
            // After expansion, the included entities belong to this level and the list is emptied,
            // so Save writes no include lines back.
            LoadIncludes(id, includes, variables, 1u);
            includes.Clear();
        }
        // A fresh load counts as unmodified, even though the header fields were set.
        isModified = false;
    }

    private void LoadIncludes(LevelId id, List<string> names, Dictionary<string, string> variables, uint depth)
    {
        // The depth is checked before anything at this level is read.
        if (depth > MaxIncludeDepth)
        {
            throw new EntityDefinitionException("Maps include each other too deeply.");
        }
        foreach (string name in names)
        {
            string text = ReadMapText(id, name);
            if (text == null)
            {
                throw new EntityDefinitionException(string.Format("Included map '{0}' was not found.", name));
            }
            // Each included map's own includes are gathered separately and loaded one level
            // deeper; the field is left alone.
            List<string> nested = new List<string>();
            LoadEntities(id, name, ParseMap(name, text, nested), variables);
            LoadIncludes(id, nested, variables, depth + 1u);
        }
    }

    private static XmlElement ParseMap(string name, string text, List<string> includeNames)
    {
        // Matches the escaped tag followed by the rest of its line, up to a line break or '<'.
        // That rest, trimmed, is the included map's name.
        string pattern = Regex.Escape(GameSession.IncTag) + "([^\\r\\n<]*)";
        foreach (Match match in Regex.Matches(text, pattern))
        {
            includeNames.Add(match.Groups[1].Value.Trim());
        }
        XmlDocument document = new XmlDocument();
        try
        {
            // Include lines are removed before parsing, so they need not be valid XML. Parse
            // errors are re-thrown with the map name.
            document.LoadXml(Regex.Replace(text, pattern, ""));
        }
        catch (XmlException ex)
        {
            throw new EntityDefinitionException(string.Format("Map '{0}': {1}", name, ex.Message));
        }
        // The root element must be <map>.
        if (document.DocumentElement == null || document.DocumentElement.Name != MapElement)
        {
            throw new EntityDefinitionException(string.Format("Map '{0}' has no <{1}> element.", name, MapElement));
        }
        return document.DocumentElement;
    }

    private static float ReadHeaderFloat(string name, XmlElement root, string key)
    {
        try
        {
            // Header values are read without variable substitution, because the variables passed
            // are null.
            return new XmlSettingsReader(root, null).ReadFloat(key, 0f);
        }
        catch (EntityDefinitionException ex)
        {
            throw new EntityDefinitionException(string.Format("Map '{0}': {1}", name, ex.Message));
        }
    }

    private void LoadEntities(LevelId id, string name, XmlElement root, Dictionary<string, string> variables)
    {
        foreach (XmlNode node in root.ChildNodes)
        {
            XmlElement element = node as XmlElement;
            if (element == null)
            {
                continue;
            }
            // The element's trimmed inner text is its key; attributes are read with variable
            // substitution.
            string key = element.InnerText.Trim();
            try
            {
                CreateEntity(id, element.Name, key, new XmlSettingsReader(element, variables));
            }
            catch (Exception ex)
            {
                // Only these three exception types are re-thrown with map, element and key
                // context; any other propagates unchanged.
                if (ex is EntityDefinitionException || ex is ArgumentException || ex is InvalidCastException)
                {
                    throw new EntityDefinitionException(string.Format("Map '{0}', {1} '{2}': {3}", name, element.Name, key, ex.Message));
                }
                throw;
            }
        }
    }

    private void CreateEntity(LevelId id, string description, string key, ISettingsReader reader)
    {
        // The element name picks both the type and the collection. Some names are compared with
        // text-table entries and others with literal text. An unknown name throws, and
        // LoadEntities adds context to that error.
        if (description == StringTable.Get(11494))
            wires.Add(key, new Segment(this, reader));
        else if (description == StringTable.Get(11501))
            wires.Add(key, new Switch(this, reader));
        else if (description == "Valve")
            wires.Add(key, new VelocityLossSwitch(this, reader));
        else if (description == "MenuLine")
            lines.Add(key, new ColorZone(this, reader));
        else if (description == StringTable.Get(11579))
            lines.Add(key, new Lamp(this, reader));
        else if (description == "MenuButton")
            entities.Add(key, new LevelNode(this, reader, id));
        else if (description == "VisibleLevelCounter")
            entities.Add(key, new MedalMapLabel(this, reader, id));
        else if (description == StringTable.Get(11592))
            entities.Add(key, new TextLabel(this, reader));
        else if (description == "SimpleText")
            entities.Add(key, new ColorBand(this, reader));
        else if (description == StringTable.Get(11642))
            entities.Add(key, new RepeatingSwitch(this, reader));
        else if (description == StringTable.Get(11655))
            entities.Add(key, new DelayedSignalSwitch(this, reader));
        else if (description == StringTable.Get(11700))
            entities.Add(key, new SignalCounter(this, reader));
        else if (description == StringTable.Get(11626))
            entities.Add(key, new SignalConverter(this, reader));
        else
            throw new EntityDefinitionException("Unknown entity type.");
    }

    protected void Clear()
    {
        // Replaces only the collections; header values, includes and the modified flag are kept.
        entities = new EntityGroup(this);
        lines = new LineSet(this);
        wires = new WireNetwork(this);
    }

    #endregion

    #region Saving

    protected void Save(LevelId id, string name)
    {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        // Output is indented and has no XML declaration.
        settings.OmitXmlDeclaration = true;
        using (StreamWriter stream = Services.FileSystem.OpenWriteAt(GetFolder(id), GetFileName(name)))
        using (XmlWriter writer = XmlWriter.Create(stream, settings))
        {
            XmlSettingsWriter attributes = new XmlSettingsWriter(writer);
            writer.WriteStartElement(MapElement);
            attributes.WriteString(TitleKey, title);
            // Written as a float, matching how Load reads it back.
            attributes.WriteFloat(CameraTargetKey, cameraTarget);
            attributes.WriteFloat(LevelTimeKey, levelTime);
            attributes.WriteFloat(GoldTimeKey, goldTime);
            attributes.WriteFloat(SilverTimeKey, silverTime);
            attributes.WriteFloat(BronzeTimeKey, bronzeTime);
            // Collections are written wires, lines, entities; Load recreates them in document
            // order.
            wires.WriteEntries(attributes, writer);
            lines.WriteEntries(attributes, writer);
            entities.WriteEntries(attributes, writer);
            foreach (string include in includes)
            {
                // Each include is written raw on its own line inside <map>, in the form ParseMap
                // strips before parsing.
                writer.WriteRaw(Environment.NewLine + GameSession.IncTag + include + Environment.NewLine);
            }
            writer.WriteEndElement();
        }
        // Reached only if writing did not throw.
        isModified = false;
    }

    #endregion

    #region Collections

    protected EntityGroup Entities
    {
        get { return entities; }
    }

    protected LineSet Lines
    {
        get { return lines; }
    }

    protected WireNetwork Wires
    {
        get { return wires; }
    }

    protected IGameSession[] Sessions
    {
        // A new array on each call, in the order wires, lines, entities.
        get { return new IGameSession[] { wires, lines, entities }; }
    }

    public virtual void AddEntity(string key, GameEntity entity)
    {
        entities.Add(key, entity);
    }

    public uint Checksum
    {
        // Adds the key checksums of the three collections.
        get { return wires.ComputeKeyChecksum() + lines.ComputeKeyChecksum() + entities.ComputeKeyChecksum(); }
    }

    /// <summary>
    /// Any entity change marks the map modified; subclasses can override this.
    /// </summary>
    public virtual void OnPropertyChanged(GameEntity entity, GameEntity previous)
    {
        isModified = true;
    }

    #endregion

    #region Map properties

    public bool IsModified
    {
        get { return isModified; }
        set { isModified = value; }
    }

    /// <summary>
    /// The number is the editor's label id; the title is limited to 30 characters.
    /// </summary>
    [Editor(139u, MaxLength = 30u)]
    public string Title
    {
        get { return title; }
        // Marks the map modified even when the value is unchanged.
        set { title = value; isModified = true; }
    }

    [Editor(140u)]
    public uint CameraTarget
    {
        get { return cameraTarget; }
        set { cameraTarget = value; isModified = true; }
    }

    [Editor(141u)]
    public float LevelTime
    {
        get { return levelTime; }
        set { levelTime = value; isModified = true; }
    }

    [Editor(142u)]
    public float GoldTime
    {
        get { return goldTime; }
        set { goldTime = value; isModified = true; }
    }

    [Editor(143u)]
    public float SilverTime
    {
        get { return silverTime; }
        set { silverTime = value; isModified = true; }
    }

    [Editor(144u)]
    public float BronzeTime
    {
        get { return bronzeTime; }
        set { bronzeTime = value; isModified = true; }
    }

    #endregion

    public void Draw(IRenderContext context, IMeshWriter mesh, ISpriteBatch batch, bool editing)
    {
        // All shapes are drawn first and then all labels, so labels sit above every shape.
        // Selection marks are drawn last, and only while editing.
        lines.Draw(context, mesh, editing);
        entities.Draw(context, mesh, editing);
        wires.Draw(context, mesh, editing);
        lines.DrawLabels(context, batch, editing);
        entities.DrawLabels(context, batch, editing);
        wires.DrawLabels(context, batch, editing);
        if (editing)
        {
            lines.DrawSelection(context, batch);
            entities.DrawSelection(context, batch);
            wires.DrawSelection(context, batch);
        }
    }
}
