/*
 * One package (DLC) offered in the main menu's news feed, read from its XML element: ID, title,
 * description, picture, link and the product package it stands for (Type). Packages show only
 * between their optional Start and End dates and are ordered by Priority.
 */
using System;
using System.Xml.Linq;
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	public class PackageModel : IModel, IComparable<PackageModel>
	{
		public int ID { get; private set; }
		public string Title { get; private set; }
		public string Desc { get; private set; }
		public string ImageName { get; private set; }
		public Texture2D Image { get; set; }
		public NewsModel.NewsLink Link { get; private set; }
		public ProductPackage Type { get; private set; }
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

		public PackageModel(XElement element)
		{
			ID = (int?)element.Element("ID") ?? 0;
			Title = (string)element.Element("Title") ?? string.Empty;
			Desc = (string)element.Element("Desc") ?? string.Empty;
			ImageName = (string)element.Element("ImageName") ?? string.Empty;
			Link = NewsModel.NewsLink.Read(element);
			ProductPackage type;
			Type = Enum.TryParse((string)element.Element("Type"), true, out type) ? type : ProductPackage.BaseGame;
			Priority = (int?)element.Element("Priority") ?? 0;
			Start = NewsModel.ReadDate(element, "Start");
			End = NewsModel.ReadDate(element, "End");
		}

		public int CompareTo(PackageModel other)
		{
			int c = other.Priority.CompareTo(Priority);
			return c != 0 ? c : other.ID.CompareTo(ID);
		}
	}
}
