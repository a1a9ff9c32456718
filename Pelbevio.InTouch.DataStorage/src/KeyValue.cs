namespace Pelbevio.InTouch.DataStorage
{
    /// <summary>
    /// One entry of a key-value storage, as it is written to the storage's file.
    /// </summary>
    public class KeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public override string ToString()
        {
            return $"{this.Key}={this.Value}";
        }
    }
}
