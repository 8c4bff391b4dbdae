// Stands in for Mono.Android's Android.Text.InputTypes (values as Android's InputType).
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        TextVariationEmailAddress = 0x20
    }
}
