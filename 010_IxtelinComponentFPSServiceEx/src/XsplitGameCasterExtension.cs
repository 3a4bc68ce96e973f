/*
 * Helpers that read a query or dictionary property, yielding null when it fails or is absent, and
 * parse a URI query into case-insensitive pairs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using XSplitServicesFrameworkLib;

namespace Ixtelin.Component.FPSServiceEx
{
	internal static class XsplitGameCasterExtension
	{
		public static string TryGetProperty(this XSplitServicesQuery query, string property)
		{
			string str = null;
			try
			{
				// A COMException from the indexer is swallowed, so callers get null.
				str = query[property];
			}
			catch (COMException)
			{
			}
			return str;
		}
		public static string Try_GetProperty(this Dictionary<string, string> item, string property)
		{
			if (!item.ContainsKey(property))
			{
				return null;
			}
			return item[property];
		}
		public static NameValueCollection GetQueryString(this Uri uri)
		{
			string query = uri.Query;
			// Every '?' is removed, not only the leading one.
			query = query.Replace("?", "");
			NameValueCollection strs = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
			if (!string.IsNullOrEmpty(query))
			{
				int length = query.Length;
				for (int i = 0; i < length; i++)
				{
					int num = i;
					int num1 = -1;
					while (i < length)
					{
						char chr = query[i];
						if (chr == '=')
						{
							// Only the first '=' splits, so "a=b=c&d" gives a→"b=c" and d→null.
							if (num1 < 0)
							{
								num1 = i;
							}
						}
						else if (chr == '&')
						{
							break;
						}
						i++;
					}
					string item = null;
					string str = null;
					if (num1 < 0)
					{
						item = query.Substring(num, i - num);
					}
					else
					{
						item = query.Substring(num, num1 - num);
						str = query.Substring(num1 + 1, i - num1 - 1);
					}
					// Repeated names overwrite earlier values, ignoring case.
					strs[item] = str;
					// A trailing '&', as in "a=1&", adds an extra null-named entry with an empty
					// value.
					if (i == length - 1 && query[i] == '&')
					{
						strs.Add(null, string.Empty);
					}
				}
			}
			return strs;
		}
	}
}
