/*
 * Fluent builder contract: Append and SetName return ILogBuilder so calls can chain, and Export
 * returns a string-keyed dictionary.
 */
using System.Collections;
using System.Collections.Generic;

public interface ILogBuilder
{
	IDictionary<string, object> Export();
	ILogBuilder Append(string key, object value);
	ILogBuilder SetName(string name);
	bool ValidateField(string key);
	bool Validate();
}
