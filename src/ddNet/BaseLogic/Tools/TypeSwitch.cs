using System;
using System.Collections.Generic;

namespace ddNet.BaseLogic.Tools
{
    /// <summary>
    /// Runs the action registered for an object's runtime type; an object of a type with no case is
    /// ignored.
    /// </summary>
    public class TypeSwitch
    {
        private readonly Dictionary<Type, Action<object>> cases = new Dictionary<Type, Action<object>>();

        public TypeSwitch Case<T>(Action<T> action)
        {
            cases[typeof(T)] = o => action((T)o);
            return this;
        }

        public void Switch(object o)
        {
            Action<object> action;
            if (o != null && cases.TryGetValue(o.GetType(), out action))
                action(o);
        }
    }
}
