using System.Collections.Generic;

// Both directions run in the order the pairs were added: a pair that removes an entry
// comes before the pair that puts one back under the same key.
class ActionList
{
    private List<ActionPair> mPairs = new List<ActionPair>();

    public void Add(ActionPair pPair)
    {
        mPairs.Add(pPair);
    }

    public void Add(ActionList pList)
    {
        mPairs.AddRange(pList.mPairs);
    }

    public int Count
    {
        get { return mPairs.Count; }
    }

    public void Redo()
    {
        foreach (ActionPair lPair in mPairs)
        {
            lPair.Redo();
        }
    }

    public void Undo()
    {
        foreach (ActionPair lPair in mPairs)
        {
            lPair.Undo();
        }
    }
}
