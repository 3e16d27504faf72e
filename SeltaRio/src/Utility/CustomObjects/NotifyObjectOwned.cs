namespace SeltaRio.Utility.CustomObjects
{
    /// <summary>
    /// A NotifyObject whose changes also raise PropertyChanged on its owner for the named
    /// properties, e.g. a flag that feeds the owner's computed IsInAction.
    /// </summary>
    public class NotifyObject<TObject, TOwner> : NotifyObject<TObject> where TOwner : NotifyPropertyBase
    {
        private readonly TOwner _owner;
        private readonly string[] _ownerPropertyNames;

        public NotifyObject(TOwner owner, params string[] ownerPropertyNames)
        {
            _owner = owner;
            _ownerPropertyNames = ownerPropertyNames ?? new string[0];
        }

        protected override void OnValueChanged()
        {
            foreach (var name in _ownerPropertyNames)
            {
                _owner?.NotifyPropertyChanged(name);
            }
        }
    }
}
