/// <summary>
/// Declares empty ClientScope and a BookingBatchModel holding one protected ClientScope field.
/// </summary>
public class ClientScope
{
}

public class BookingBatchModel
{
    protected global::ClientScope ackingField;
}
