/*
 * Tags enum fields with a TextTable label id. GetId reads that id back at run time through
 * reflection.
 */
using System;

// Label id (in TextTable) of an enum value
[AttributeUsage(AttributeTargets.Field)]
internal class IdAttribute : Attribute
{
    private uint id;

    public IdAttribute(uint id)
    {
        this.id = id;
    }

    public uint Id
    {
        get { return id; }
    }

    public static uint GetId(Enum value)
    {
        // ToString gives the field's name for a defined value. An undefined value or a combination
        // of flags gives a number or a list instead, so GetField returns null.
        System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());

        if (field != null)
        {
            IdAttribute attribute = (IdAttribute)GetCustomAttribute(field, typeof(IdAttribute));

            if (attribute != null)
            {
                return attribute.Id;
            }
        }

        // Reached both for values without a matching field and for fields without the attribute.
        return TextTable.DefaultId;
    }
}
