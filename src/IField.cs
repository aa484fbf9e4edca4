/*
 * Contract that converts an object into a dictionary of string keys to untyped values.
 */
using System.Collections.Generic;

public interface IField
{
	Dictionary<string, object> ToDict();
}
