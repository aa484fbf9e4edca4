using System.Collections.Generic;

namespace GarveTec
{
	/// <summary>
	/// ConsumptionBuilder
	/// </summary>
	public class ConsumptionBuilder : LANBETOLogBuilder
	{
		/// <summary>
		/// Every event built by this class carries this name, whichever constructor is used.
		/// </summary>
		const string CONSUMPTION_EVENT_NAME = "CONSUMPTION";

		/// <summary>
		/// Starts from the given field map; the name is set after the base constructor runs, so it
		/// overrides any name that map implies.
		/// </summary>
		public ConsumptionBuilder (Dictionary<string, object> data) : base(data)
		{
			Name = CONSUMPTION_EVENT_NAME;
		}

		public ConsumptionBuilder ()
		{
			Name = CONSUMPTION_EVENT_NAME;
		}

		/// <summary>
		/// Sets the real currency last cumulative num.
		/// </summary>
		/// <returns>The builder.</returns>
		/// <param name="cumulativeNum">Cumulative num.</param>
		public ConsumptionBuilder SetRealLastCumulativeNum (int cumulativeNum)
		{
			// Each setter returns this builder cast back from the base Append result, so calls can
			// be chained on the derived type.
			return (ConsumptionBuilder)Append ("rc_last_cumulative_num", cumulativeNum);
		}

		/// <summary>
		/// Sets the type.
		/// </summary>
		/// <returns>The type.</returns>
		/// <param name="virtualType">C type.</param>
		public ConsumptionBuilder SetVirtualType (string virtualType)
		{
			// Keys prefixed "vc_" hold virtual-currency fields, while "rc_" holds the
			// real-currency field.
			return (ConsumptionBuilder)Append ("vc_type", virtualType);
		}

		/// <summary>
		/// Sets the last balance.
		/// </summary>
		/// <returns>The last balance.</returns>
		/// <param name="lastBalance">Last balance.</param>
		public ConsumptionBuilder SetLastBalance (int lastBalance)
		{
			return (ConsumptionBuilder)Append ("vc_last_balance", lastBalance);
		}

		/// <summary>
		/// Sets the last cumulative.
		/// </summary>
		/// <returns>The last cumulative.</returns>
		/// <param name="lastCumulativeNum">Last coins.</param>
		public ConsumptionBuilder SetLastCumulativeNum (int lastCumulativeNum)
		{
			return (ConsumptionBuilder)Append ("vc_last_cumulative_num", lastCumulativeNum);
		}

		/// <summary>
		/// Sets the name of the sink.
		/// </summary>
		/// <returns>The sink name.</returns>
		/// <param name="sinkName">Sink name.</param>
		public ConsumptionBuilder SetSinkName (string sinkName)
		{
			return (ConsumptionBuilder)Append ("sink_name", sinkName);
		}

		/// <summary>
		/// Sets the num.
		/// </summary>
		/// <returns>The num.</returns>
		/// <param name="num">Num.</param>
		public ConsumptionBuilder SetNum (int num)
		{
			return (ConsumptionBuilder)Append ("vc_num", num);
		}
	}
}
