using System;

[AttributeUsage(AttributeTargets.Property)]
class EditorAttribute : Attribute
{
    private uint mLabelId;
    private uint mMaxLength;
    private string mFormat = "";

    public EditorAttribute(uint pLabelId)
    {
        mLabelId = pLabelId;
    }

    public uint LabelId
    {
        get { return mLabelId; }
    }

    // Longest text the editor accepts; 0 = no limit.
    public uint MaxLength
    {
        get { return mMaxLength; }
        set { mMaxLength = value; }
    }

    // Characters the editor accepts; "" = any.
    public string Format
    {
        get { return mFormat; }
        set { mFormat = value; }
    }
}
