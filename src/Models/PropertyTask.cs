using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace IcarosConfig.Models
{
    /// <summary>
    /// Keeps the COM objects that one run of property reads opens, until it is disposed
    /// </summary>
    public class PropertyTask : IDisposable
    {
        private readonly List<object> comObjects = new List<object>();

        public void Add(object comObject)
        {
            comObjects.Add(comObject);
        }

        public void Dispose()
        {
            foreach (var comObject in comObjects)
                Marshal.ReleaseComObject(comObject);
            comObjects.Clear();
        }
    }
}
