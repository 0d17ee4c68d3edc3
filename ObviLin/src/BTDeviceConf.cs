/*
 * Lets `new BTDeviceConf()` create a BTDeviceConfClass COM object and expose its device methods
 * and events.
 */
namespace ObviLin
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    [CoClass(typeof(BTDeviceConfClass))]
    [Guid("E077A49F-3B40-4948-8476-7631774859F2")]
    public interface BTDeviceConf : IBTDeviceConf, _IBTDeviceConfEvents_Event
    {
    }
}
