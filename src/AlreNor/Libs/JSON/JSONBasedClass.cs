namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// Base of the SDK's models: built from a JSONObject by Init and written back by ToJSON. By
    /// default a model keeps the object it was given and writes it back unchanged.
    /// </summary>
    public abstract class JSONBasedClass
    {
        private JSONObject _json;

        public virtual void Init(JSONObject json)
        {
            _json = json;
        }

        public virtual JSONObject ToJSON()
        {
            return _json ?? new JSONObject();
        }

        /// <summary>The key a page of these models is indexed by: the value of that key in ToJSON.</summary>
        public virtual string GetPageIndex(string pageIndexKey = "")
        {
            return ToJSON()[pageIndexKey];
        }

        public static implicit operator JSONNode(JSONBasedClass obj)
        {
            return obj?.ToJSON();
        }
    }
}
