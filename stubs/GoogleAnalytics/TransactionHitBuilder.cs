// Stand-in for Google Analytics for Unity (TransactionHitBuilder, global namespace): an e-commerce transaction hit.
using System.Collections.Generic;

/// <summary>
/// Each setter stores its value unchecked and returns this builder, and Values reports all six
/// fields, with unset strings as empty and revenue, tax and shipping as 0.
/// </summary>
public class TransactionHitBuilder : HitBuilder<TransactionHitBuilder>
{
    private string _transactionId = "";
    private string _affiliation = "";
    private double _revenue;
    private double _tax;
    private double _shipping;
    private string _currencyCode = "";

    public TransactionHitBuilder SetTransactionID(string transactionId)
    {
        _transactionId = transactionId;
        return this;
    }

    public TransactionHitBuilder SetAffiliation(string affiliation)
    {
        _affiliation = affiliation;
        return this;
    }

    public TransactionHitBuilder SetRevenue(double revenue)
    {
        _revenue = revenue;
        return this;
    }

    public TransactionHitBuilder SetTax(double tax)
    {
        _tax = tax;
        return this;
    }

    public TransactionHitBuilder SetShipping(double shipping)
    {
        _shipping = shipping;
        return this;
    }

    public TransactionHitBuilder SetCurrencyCode(string currencyCode)
    {
        _currencyCode = currencyCode;
        return this;
    }

    internal override IDictionary<string, object> Values()
    {
        return new Dictionary<string, object>
        {
            { "transactionId", _transactionId },
            { "affiliation", _affiliation },
            { "revenue", _revenue },
            { "tax", _tax },
            { "shipping", _shipping },
            { "currencyCode", _currencyCode },
        };
    }
}
