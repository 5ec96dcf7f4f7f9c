namespace AxOnline
{
    /// <summary>Handler of the host's ConnectionState event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_ConnectionStateEventHandler(object sender, _DOnlineEvents_ConnectionStateEvent e);

    /// <summary>Handler of the host's ErrorEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_ErrorEventEventHandler(object sender, _DOnlineEvents_ErrorEventEvent e);

    /// <summary>Handler of the host's RequestDirectCmdEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_RequestDirectCmdEventEventHandler(object sender, _DOnlineEvents_RequestDirectCmdEventEvent e);

    /// <summary>Handler of the host's RequestDirectCmdReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_RequestDirectCmdReadyEventEventHandler(object sender, _DOnlineEvents_RequestDirectCmdReadyEventEvent e);

    /// <summary>Handler of the host's RequestPatReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_RequestPatReadyEventEventHandler(object sender, _DOnlineEvents_RequestPatReadyEventEvent e);

    /// <summary>Handler of the host's TransferPatEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferPatEventEventHandler(object sender, _DOnlineEvents_TransferPatEventEvent e);

    /// <summary>Handler of the host's TransferPatReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferPatReadyEventEventHandler(object sender, _DOnlineEvents_TransferPatReadyEventEvent e);

    /// <summary>Handler of the host's RequestSinReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_RequestSinReadyEventEventHandler(object sender, _DOnlineEvents_RequestSinReadyEventEvent e);

    /// <summary>Handler of the host's TransferSinEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferSinEventEventHandler(object sender, _DOnlineEvents_TransferSinEventEvent e);

    /// <summary>Handler of the host's TransferSinReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferSinReadyEventEventHandler(object sender, _DOnlineEvents_TransferSinReadyEventEvent e);

    /// <summary>Handler of the host's RequestJacReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_RequestJacReadyEventEventHandler(object sender, _DOnlineEvents_RequestJacReadyEventEvent e);

    /// <summary>Handler of the host's TransferJacEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferJacEventEventHandler(object sender, _DOnlineEvents_TransferJacEventEvent e);

    /// <summary>Handler of the host's TransferJacReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferJacReadyEventEventHandler(object sender, _DOnlineEvents_TransferJacReadyEventEvent e);

    /// <summary>Handler of the host's RequestSetReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_RequestSetReadyEventEventHandler(object sender, _DOnlineEvents_RequestSetReadyEventEvent e);

    /// <summary>Handler of the host's TransferSetEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferSetEventEventHandler(object sender, _DOnlineEvents_TransferSetEventEvent e);

    /// <summary>Handler of the host's TransferSetReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferSetReadyEventEventHandler(object sender, _DOnlineEvents_TransferSetReadyEventEvent e);

    /// <summary>Handler of the host's RequestLibReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_RequestLibReadyEventEventHandler(object sender, _DOnlineEvents_RequestLibReadyEventEvent e);

    /// <summary>Handler of the host's TransferLibEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferLibEventEventHandler(object sender, _DOnlineEvents_TransferLibEventEvent e);

    /// <summary>Handler of the host's TransferLibReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferLibReadyEventEventHandler(object sender, _DOnlineEvents_TransferLibReadyEventEvent e);

    /// <summary>Handler of the host's RequestOrdReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_RequestOrdReadyEventEventHandler(object sender, _DOnlineEvents_RequestOrdReadyEventEvent e);

    /// <summary>Handler of the host's TransferOrdEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferOrdEventEventHandler(object sender, _DOnlineEvents_TransferOrdEventEvent e);

    /// <summary>Handler of the host's TransferOrdReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferOrdReadyEventEventHandler(object sender, _DOnlineEvents_TransferOrdReadyEventEvent e);

    /// <summary>Handler of the host's RequestSeqReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_RequestSeqReadyEventEventHandler(object sender, _DOnlineEvents_RequestSeqReadyEventEvent e);

    /// <summary>Handler of the host's TransferSeqEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferSeqEventEventHandler(object sender, _DOnlineEvents_TransferSeqEventEvent e);

    /// <summary>Handler of the host's TransferSeqReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferSeqReadyEventEventHandler(object sender, _DOnlineEvents_TransferSeqReadyEventEvent e);

    /// <summary>Handler of the host's RequestSelReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_RequestSelReadyEventEventHandler(object sender, _DOnlineEvents_RequestSelReadyEventEvent e);

    /// <summary>Handler of the host's TransferSelEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferSelEventEventHandler(object sender, _DOnlineEvents_TransferSelEventEvent e);

    /// <summary>Handler of the host's TransferSelReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferSelReadyEventEventHandler(object sender, _DOnlineEvents_TransferSelReadyEventEvent e);

    /// <summary>Handler of the host's TransferBinEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferBinEventEventHandler(object sender, _DOnlineEvents_TransferBinEventEvent e);

    /// <summary>Handler of the host's TransferBinReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferBinReadyEventEventHandler(object sender, _DOnlineEvents_TransferBinReadyEventEvent e);

    /// <summary>Handler of the host's TransferJalEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferJalEventEventHandler(object sender, _DOnlineEvents_TransferJalEventEvent e);

    /// <summary>Handler of the host's TransferJalReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferJalReadyEventEventHandler(object sender, _DOnlineEvents_TransferJalReadyEventEvent e);

    /// <summary>Handler of the host's TransferPatProgressEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferPatProgressEventEventHandler(object sender, _DOnlineEvents_TransferPatProgressEventEvent e);

    /// <summary>Handler of the host's GetLoadedPatNameReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_GetLoadedPatNameReadyEventEventHandler(object sender, _DOnlineEvents_GetLoadedPatNameReadyEventEvent e);

    /// <summary>Handler of the host's GetLoadedSinNameReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_GetLoadedSinNameReadyEventEventHandler(object sender, _DOnlineEvents_GetLoadedSinNameReadyEventEvent e);

    /// <summary>Handler of the host's GetLoadedJacNameReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_GetLoadedJacNameReadyEventEventHandler(object sender, _DOnlineEvents_GetLoadedJacNameReadyEventEvent e);

    /// <summary>Handler of the host's GetLoadedSetNameReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_GetLoadedSetNameReadyEventEventHandler(object sender, _DOnlineEvents_GetLoadedSetNameReadyEventEvent e);

    /// <summary>Handler of the host's GetLoadedLibNameReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_GetLoadedLibNameReadyEventEventHandler(object sender, _DOnlineEvents_GetLoadedLibNameReadyEventEvent e);

    /// <summary>Handler of the host's GetLoadedOrdNameReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_GetLoadedOrdNameReadyEventEventHandler(object sender, _DOnlineEvents_GetLoadedOrdNameReadyEventEvent e);

    /// <summary>Handler of the host's GetLoadedSeqNameReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_GetLoadedSeqNameReadyEventEventHandler(object sender, _DOnlineEvents_GetLoadedSeqNameReadyEventEvent e);

    /// <summary>Handler of the host's GetLoadedSelNameReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_GetLoadedSelNameReadyEventEventHandler(object sender, _DOnlineEvents_GetLoadedSelNameReadyEventEvent e);

    /// <summary>Handler of the host's GetPatternTypeReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_GetPatternTypeReadyEventEventHandler(object sender, _DOnlineEvents_GetPatternTypeReadyEventEvent e);

    /// <summary>Handler of the host's TransferZipEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferZipEventEventHandler(object sender, _DOnlineEvents_TransferZipEventEvent e);

    /// <summary>Handler of the host's TransferZipReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferZipReadyEventEventHandler(object sender, _DOnlineEvents_TransferZipReadyEventEvent e);

    /// <summary>Handler of the host's RequestYlc5ReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_RequestYlc5ReadyEventEventHandler(object sender, _DOnlineEvents_RequestYlc5ReadyEventEvent e);

    /// <summary>Handler of the host's UnknownTelegramEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_UnknownTelegramEventEventHandler(object sender, _DOnlineEvents_UnknownTelegramEventEvent e);

    /// <summary>Handler of the host's TransferZipLibEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferZipLibEventEventHandler(object sender, _DOnlineEvents_TransferZipLibEventEvent e);

    /// <summary>Handler of the host's TransferZipLibReadyEvent event; <paramref name="e"/> carries the control's values.</summary>
    public delegate void _DOnlineEvents_TransferZipLibReadyEventEventHandler(object sender, _DOnlineEvents_TransferZipLibReadyEventEvent e);
}
