/*
 * Lets `new BTAudioService()` build a BTAudioServiceClass COM object and expose its methods and
 * events.
 */
namespace ObviLin
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    [CoClass(typeof(BTAudioServiceClass))]
    [Guid("6FAC16FB-9DAA-42AE-BE90-647D2135E60D")]
    public interface BTAudioService : IBTAudioService, _IBTAudioServiceEvents_Event
    {
    }
}
