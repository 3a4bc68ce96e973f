/*
 * Maps enum values to and from the lower-case strings used in JSON, using one static table that is
 * searched in order. String lookups match both the text and the requested enum type, because the
 * same text, such as "all" or "popular", appears under several enums. Enum-to-string lookups match
 * by value equality and throw when a value has no entry. EnumsToString joins several such lookups
 * with commas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ixtelin.VR.Commons
{
	public static class EnumMapping
	{
		#region mapping
		/// <summary>
		/// Within one enum type the first matching entry wins, so a string repeated for the same
		/// type would always resolve to its earliest entry. Strings do repeat across types:
		/// "pre_release" maps to both ProductCategories.PreRelease and
		/// ProductReleaseStatuses.PreRelease, and the type filter in the lookups tells them apart.
		/// </summary>
		private static EnumMappingItem[] _items = new[]
		{
			#region region
			new EnumMappingItem(RegionStatuses.Green, "green"),
			new EnumMappingItem(RegionStatuses.Maintenance, "maintenance"),
			new EnumMappingItem(RegionStatuses.Close, "close"),
			#endregion
			
			#region category
			new EnumMappingItem(ProductCategories.All, "all"),
			new EnumMappingItem(ProductCategories.Experience, "experience"),
			new EnumMappingItem(ProductCategories.FullGame, "full_game"),
			new EnumMappingItem(ProductCategories.TechDemo, "tech_demo"),
			new EnumMappingItem(ProductCategories.PreRelease, "pre_release"),
			new EnumMappingItem(ProductCategories.Applications, "applications"),
			new EnumMappingItem(ProductCategories.ComingSoon, "coming_soon"),
			#endregion
			
			#region genre
			new EnumMappingItem(ProductGenres.All, "all"),
			new EnumMappingItem(ProductGenres.Action, "action"),
			new EnumMappingItem(ProductGenres.Adventure, "adventure"),
			new EnumMappingItem(ProductGenres.Puzzle, "puzzle"),
			new EnumMappingItem(ProductGenres.Racing, "racing"),
			new EnumMappingItem(ProductGenres.Simulation, "simulation"),
			new EnumMappingItem(ProductGenres.Sports, "sports"),
			new EnumMappingItem(ProductGenres.Strategy, "strategy"),
			new EnumMappingItem(ProductGenres.RPG, "rpg"),
			new EnumMappingItem(ProductGenres.FPS, "fps"),
			new EnumMappingItem(ProductGenres.Casual, "casual"),
			new EnumMappingItem(ProductGenres.Exploration, "exploration"),
			#endregion
			
			#region platform
			new EnumMappingItem(ProductPlatforms.All, "all"),
			new EnumMappingItem(ProductPlatforms.Windows, "windows"),
			new EnumMappingItem(ProductPlatforms.Mac, "mac"),
			new EnumMappingItem(ProductPlatforms.Linux, "linux"),
			new EnumMappingItem(ProductPlatforms.Android, "android"),
			#endregion
			
			#region group
			new EnumMappingItem(ProductGroups.All, "all"),
			new EnumMappingItem(ProductGroups.EditorPicks, "editor_picks"),
			new EnumMappingItem(ProductGroups.NewAndNoteworthy, "new_noteworthy"),
			new EnumMappingItem(ProductGroups.Popular, "popular"),
			new EnumMappingItem(ProductGroups.Upcoming, "upcoming"),
			#endregion
			
			#region order
			new EnumMappingItem(ProductOrders.Popular, "popular"),
			new EnumMappingItem(ProductOrders.AToZ, "a_z"),
			new EnumMappingItem(ProductOrders.ReleaseDate, "release_date"),
			new EnumMappingItem(ProductOrders.HighestRated, "highest_rated"),
			#endregion
			
			#region release status
			new EnumMappingItem(ProductReleaseStatuses.PreRelease, "pre_release"),
			new EnumMappingItem(ProductReleaseStatuses.Released, "released"),
			new EnumMappingItem(ProductReleaseStatuses.Closed, "closed"),
			#endregion
			
			#region ReportStatus
			new EnumMappingItem(ReportStatuses.Reported, "reported"),
			new EnumMappingItem(ReportStatuses.Unreported, "unreported"),
			#endregion
			
			#region ApprovalStatus
			new EnumMappingItem(ApprovalStatuses.Approval, "approval"),
			new EnumMappingItem(ApprovalStatuses.Disapproval, "disapproval"),
			new EnumMappingItem(ApprovalStatuses.None, "none"),
			#endregion
			
			#region ProductPackageFormat
			new EnumMappingItem(ProductPackageFormats.CustomExe, "custom_exe"),
			new EnumMappingItem(ProductPackageFormats.Zip, "zip"),
			#endregion
		};

		#endregion
		
		/// <summary>
		/// Returns false for null or empty text. Otherwise it returns true only if some entry has
		/// this exact, case-sensitive string and a value of type T. For example, "pre_release"
		/// gives true for ProductCategories and ProductReleaseStatuses, but false for
		/// ProductGenres.
		/// </summary>
		public static bool CanStringToEnum<T>(string s)
		{
			if (string.IsNullOrEmpty(s))
				return false;

			var item = _items.FirstOrDefault(p => (p.StringValue == s) && (p.EnumValue is T));
			return null != item;
		}
		
		/// <summary>
		/// Null, empty or unmapped text returns defaultValue instead of throwing, so the caller
		/// chooses the fallback.
		/// </summary>
		public static T StringToEnum<T>(string s, T defaultValue)
		{
			if (string.IsNullOrEmpty(s))
				return defaultValue;

			var item = _items.FirstOrDefault(p => (p.StringValue == s) && (p.EnumValue is T));
			if (null == item)
				return defaultValue;

			return (T)item.EnumValue;
		}
		
		public static string EnumToString(object e)
		{
			// Equals on boxed enums checks the type as well as the value, so ProductGenres.All
			// never matches a ProductCategories entry, even if both have the same underlying
			// number.
			var item = _items.FirstOrDefault(p => p.EnumValue.Equals(e));
			if (null == item)
				throw new EnumMappingItemNotFoundException { EnumValue = e };

			return item.StringValue;
		}

		/// <summary>
		/// Joins the mapped strings with commas, so [Action, Puzzle] gives "action,puzzle" and an
		/// empty sequence gives "". Any unmapped element makes EnumToString throw partway through.
		/// </summary>
		public static string EnumsToString(IEnumerable es)
		{
			var sb = new StringBuilder();
			foreach (var e in es)
			{
				sb.Append(EnumToString(e));
				sb.Append(',');
			}

			// remove last comma
			if (sb.Length > 1)
				sb.Remove(sb.Length - 1, 1);

			return sb.ToString();
		}
	}

	/// <summary>
	/// Pairs one boxed enum value with its wire string; both fields are readonly, so an entry
	/// cannot change after the table is built.
	/// </summary>
	public class EnumMappingItem
	{
		public readonly object EnumValue;
		public readonly string StringValue;

		public EnumMappingItem(object enumValue, string stringValue)
		{
			this.EnumValue = enumValue;
			this.StringValue = stringValue;
		}
	}
}
