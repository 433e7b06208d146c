/*
 * Generic write callback that receives a JsonWriter and a value of type T.
 */
namespace JsonFx.Json
{
	public delegate void WriteDelegate<T>(JsonWriter writer, T value);
}
