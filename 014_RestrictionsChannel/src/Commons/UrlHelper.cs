/*
 * Joins URL segments with a single slash between them and drops one leading slash from each
 * segment, so "a/" and "/b" give "a/b"; a null or empty segment throws.
 */
using System;
using System.Text;

namespace RestrictionsChannel.Commons
{
	public static class UrlHelper
	{
		public static string Combine(params string[] paths)
		{
			var sb = new StringBuilder();


			foreach (var path in paths)
			{
				if(string.IsNullOrEmpty(path))
				{
					throw new InvalidOperationException("Some path is empty or null.");
				}

				if(sb.Length > 0 && sb[sb.Length - 1] != '/')
				{
					sb.Append('/');
				}

				if (path[0] == '/')
				{
					sb.Append(path, 1, path.Length - 1);
				}
				else
				{
					sb.Append(path);
				}
			}

			return sb.ToString();
		}
	}
}
