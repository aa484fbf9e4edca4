/// <summary>
/// Handlers receive the tip together with an integer index.
/// </summary>
public delegate void EndTipHandler( TipData tip, int index );
