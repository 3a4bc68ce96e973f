namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    /// <summary>The streaming and recording events that the game caster reports, by their names.</summary>
    public enum StreamingEventType
    {
        init_exception,
        strmstarting,
        strmstarted,
        strmconnected,
        strmpublished,
        strmrestarting,
        strmfailed,
        rtmpcmd,
        rtmp_connection_strm,
        recstarted,
        recfailed,
        recstrmstopped,
        filerecording,
        diskwritefailure_rec,
        diskwritefailure_strm,
        unsupported_video_codec,
    }
}
