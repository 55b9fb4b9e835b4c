namespace brandui
{
    public enum BDialogResult
    {
        OK,
        Yes,
        No,
        Cancel
    }
}
