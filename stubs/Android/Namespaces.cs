// Stands in for Mono.Android's Android.Graphics and Android.Hardware: src/ imports them but calls nothing in them;
// one type each keeps those using lines valid.
namespace Android.Graphics
{
    public enum Format
    {
    }
}

namespace Android.Hardware
{
    public enum SensorType
    {
    }
}
