/*
 * String-keyed object dictionary with ordinal case-insensitive keys; GetValue returns the stored
 * value only when it is a T, otherwise the given default.
 */
namespace LordaVel.Helpers
{
    public class FxcDictSo : Dictionary<string, object>
    {
        public FxcDictSo() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public T GetValue<T>(string key, T defaultValue = default)
        {
            if (TryGetValue(key, out var value) && value is T typedValue)
            {
                return typedValue;
            }
            return defaultValue;
        }
    }
}
