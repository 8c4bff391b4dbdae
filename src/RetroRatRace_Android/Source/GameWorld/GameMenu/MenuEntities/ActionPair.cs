/*
 * Holds one reversible step as two delegates: Redo runs the first and Undo the second.
 */
using System;

class ActionPair
{
    private Action mRedo;
    private Action mUndo;

    public ActionPair(Action pRedo, Action pUndo)
    {
        mRedo = pRedo;
        mUndo = pUndo;
    }

    public void Redo()
    {
        mRedo();
    }

    public void Undo()
    {
        mUndo();
    }
}
