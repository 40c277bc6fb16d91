/*
 * One article of the main menu's news feed, read from its XML element: ID, title, description,
 * the name of its picture (fetched and cached by the news manager into Image) and the link it
 * opens. StaticA and StaticB articles fill the two fixed panels; the rest rotate in the carousel,
 * ordered by Priority, and show only between their optional Start and End dates.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

namespace Game.UI
{
	public class NewsModel : IModel, IComparable<NewsModel>
	{
		public enum NewsType
		{
			Normal,
			StaticA,
			StaticB
		}

		/// A web address the article or package opens when clicked.
		public class NewsLink
		{
			public readonly string Url;

			public NewsLink(string url) { Url = url; }

			public void Click() { Application.OpenURL(Url); }

			public static NewsLink Read(XElement element)
			{
				string url = (string)element.Element("Link");
				return string.IsNullOrEmpty(url) ? null : new NewsLink(url);
			}
		}

		public int ID { get; private set; }
		public string Title { get; private set; }
		public string Desc { get; private set; }
		public string ImageName { get; private set; }
		public Texture2D Image { get; set; }
		public NewsLink Link { get; private set; }
		public NewsType Type { get; private set; }
		public int Priority { get; private set; }
		public DateTime? Start { get; private set; }
		public DateTime? End { get; private set; }

		public bool ShouldDisplay
		{
			get
			{
				DateTime now = DateTime.UtcNow;
				return (Start == null || now >= Start.Value) && (End == null || now <= End.Value);
			}
		}

		public NewsModel(XElement element)
		{
			ID = (int?)element.Element("ID") ?? 0;
			Title = (string)element.Element("Title") ?? string.Empty;
			Desc = (string)element.Element("Desc") ?? string.Empty;
			ImageName = (string)element.Element("ImageName") ?? string.Empty;
			Link = NewsLink.Read(element);
			NewsType type;
			Type = Enum.TryParse((string)element.Element("Type"), true, out type) ? type : NewsType.Normal;
			Priority = (int?)element.Element("Priority") ?? 0;
			Start = ReadDate(element, "Start");
			End = ReadDate(element, "End");
		}

		public static DateTime? ReadDate(XElement element, string name)
		{
			DateTime date;
			string text = (string)element.Element(name);
			return !string.IsNullOrEmpty(text) && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date) ? date : null;
		}

		/// Higher priority first, then newer (higher ID) first.
		public int CompareTo(NewsModel other)
		{
			int c = other.Priority.CompareTo(Priority);
			return c != 0 ? c : other.ID.CompareTo(ID);
		}
	}
}
