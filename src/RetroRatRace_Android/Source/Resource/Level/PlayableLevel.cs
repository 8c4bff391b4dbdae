/*
 * Runs a map in play: it loads the map with a table of level variables, and Initialize reloads it
 * when those variables have changed so their values reach the entities. Initialize then puts the
 * values into the title and has entities, lines and wires report to one another. Each frame,
 * Update steps wires, lines and entities in that order, as UpdateRat does for the rat;
 * UpdateEffects checks only wires.
 */
using System.Collections.Generic;

class PlayableLevel : Level
{
    private LevelId levelId;
    private string mapName;
    private bool isLoaded;
    private bool variablesChanged;
    private Dictionary<string, string> variables = new Dictionary<string, string>();
    /// <summary>
    /// Entities added at run time, kept so a reload in Initialize can put them back.
    /// </summary>
    private Dictionary<string, GameEntity> addedEntities = new Dictionary<string, GameEntity>();

    public PlayableLevel()
    {
    }

    public PlayableLevel(LevelId id, string name, bool mustExist)
    {
        levelId = id;
        mapName = name;
        Load(id, name, mustExist, true, variables);
        isLoaded = true;
    }

    public override void AddEntity(string key, GameEntity entity)
    {
        base.AddEntity(key, entity);
        addedEntities[key] = entity;
    }

    public void SetVariable(string name, string value, string fallback)
    {
        // An empty value takes the fallback: SetVariable("speed", "", "3") stores "3".
        variables[name] = value != "" ? value : fallback;
        variablesChanged = true;
    }

    public void Initialize()
    {
        if (isLoaded && variablesChanged)
        {
            // The map is read again so the level variables reach the entities' values.
            string title = Title;
            uint cameraTarget = CameraTarget;
            Clear();
            Load(levelId, mapName, false, true, variables);
            Title = title;
            CameraTarget = cameraTarget;
            foreach (KeyValuePair<string, GameEntity> added in addedEntities)
            {
                // base.AddEntity re-adds without writing back into addedEntities while it is being
                // enumerated.
                base.AddEntity(added.Key, added.Value);
            }
            variablesChanged = false;
        }
        foreach (string name in variables.Keys)
        {
            // Each variable name found in the title is replaced by its value, e.g. "Level N" with
            // N set to 4 becomes "Level 4".
            Title = Title.Replace(name, variables[name]);
        }
        Entities.ReportAll(Lines);
        Entities.ReportAll(Wires);
        Lines.ReportSensors(Entities);
        Lines.ReportSensors(Lines);
        Lines.ReportSensors(Wires);
        Wires.ReportSensors(Entities);
        Wires.ReportSensors(Lines);
        Wires.ReportSensors(Wires);
        IsModified = false;
    }

    public void Complete()
    {
        Entities.ApplyLockedStates();
    }

    public void Update(float elapsed)
    {
        Wires.Tick(elapsed);
        Lines.Tick(elapsed);
        Entities.Tick(elapsed);
    }

    public void UpdateRat(RatController rat, IMotionTracker tracker)
    {
        Wires.HandleInteraction(rat, tracker);
        Lines.HandleInteraction(rat, tracker);
        Entities.HandleInteraction(rat, tracker);
    }

    public void UpdateEffects(EffectsSpawner spawner, IMotionTracker tracker)
    {
        Wires.UpdateEffectCollisions(spawner, tracker);
    }
}
