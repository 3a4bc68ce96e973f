/*
 * Converts JSON arrays into lists and returns an empty list for a null array. ToEnums keeps only
 * the elements that pass the enum check and drops the rest.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Ixtelin.VR.Commons
{
	public static class JArrayExtensions
	{
		public static List<T> ToList<T>(this JArray jarray)
		{
			List<T> items = new List<T>();
			
			if (jarray == null) 
				return items;
			
			foreach (var jtoken in jarray)
			{
				items.Add(jtoken.Value<T>());
			}
			
			return items;
		}
		
		public static List<T> ToEnums<T>(this JArray jarray)
		{
			List<T> items = new List<T>();
			
			if (jarray == null) 
				return items;
			
			foreach (var jtoken in jarray)
			{
				var jvalue = jtoken.Value<string>();
				
				// Elements that fail the check are dropped, not replaced with a default value, so
				// the result can be shorter than the array.
				if( jvalue.CanToEnum<T>() )
				{
					T data = jvalue.ToEnum<T>(default(T));
					items.Add(data);
				}
			}
			
			return items;
		}
	}
}
