/*
 * Declares EngineDetailCode, an enum stored as ushort, with no named values.
 */
namespace SydeNex
{
    public enum EngineDetailCode : ushort
    {
    }
}
