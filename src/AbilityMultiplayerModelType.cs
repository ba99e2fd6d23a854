/// <summary>
/// Multiplayer handling modes for abilities, named by which side requests, preprocesses, processes
/// and plays back; NotSet is the default value.
/// </summary>
public enum AbilityMultiplayerModelType
{
    NotSet,

    MustBeRequestedByServerProcessOnServerPlaybackOnClients, //NO PREPROCESS!
    MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients, //NO PREPROCESS!
    MustBeRequestedByClientProcessOnServerPlaybackOnClients, //NO PREPROCESS!
    PreprocessOnClientPlaybackOnServerAndRemoteClients,
    ProcessOnClientOnly,
    PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients,
    NotApplicable,
}
