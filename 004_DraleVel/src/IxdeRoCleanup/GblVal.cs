namespace IxdeRoCleanup
{
    /// <summary>
    /// What the last cleanup found: whether the CAD program and the add-on's files were closed.
    /// </summary>
    public static class GblVal
    {
        public static bool IsCADClosed;
        public static bool IsFilesClosed;
    }
}
