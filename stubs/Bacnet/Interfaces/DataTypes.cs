// Stands in for the BACnet communication framework's data types: the priority array of a
// commandable object.
using System;
using System.Linq;

namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.DataTypes
{
    /// <summary>
    /// The 16 command slots of a commandable object; slot 1 has the highest priority. Its text form
    /// is the 16 slots joined by commas, an empty slot written "Null".
    /// </summary>
    public class BacnetPriorityArray
    {
        public const string NullValue = "Null";

        public const int Size = 16;

        private readonly string[] _slots = new string[Size];

        /// <summary>
        /// Writes a value at a priority (1..16); "Null" relinquishes that priority.
        /// </summary>
        public void Write(int priority, string value)
        {
            this._slots[priority - 1] = string.Equals(value, NullValue, StringComparison.OrdinalIgnoreCase) ? null : value;
        }

        /// <summary>
        /// The value of the highest priority that holds one, otherwise the relinquish default.
        /// </summary>
        public string GetEffectiveValue(string relinquishDefault)
        {
            return this._slots.FirstOrDefault(x => x != null) ?? relinquishDefault;
        }

        public override string ToString()
        {
            return string.Join(",", this._slots.Select(x => x ?? NullValue));
        }
    }
}
