/*
 * Stand-in for the game's loading of a mod folder, for only the XML forms the mod uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using RimWorld;

namespace Verse
{
	public static class LoadedModManager
	{
		public static void LoadMod(string folder)
		{
			List<Type> types = Directory.GetFiles(Path.Combine(folder, "Assemblies"), "*.dll").Select(Assembly.LoadFrom).Prepend(typeof(Def).Assembly).SelectMany(a => a.GetTypes()).ToList();
			Dictionary<string, Def> defs = new();
			List<Action> crossRefs = new();
			IEnumerable<XElement> ReadXml(params string[] path) => Directory.GetFiles(Path.Combine(folder, Path.Combine(path)), "*.xml", SearchOption.AllDirectories).SelectMany(file => XDocument.Load(file).Root.Elements());
			Type TypeNamed(string name) => types.First(t => t.Name == name);
			object Make(XElement element, Type type)
			{
				object obj = Activator.CreateInstance(type);
				foreach (XElement child in element.Elements())
				{
					FieldInfo field = type.GetField(child.Name.LocalName);
					if (typeof(Def).IsAssignableFrom(field.FieldType))
					{
						crossRefs.Add(() => field.SetValue(obj, defs[child.Value]));
					}
					else if (typeof(IList).IsAssignableFrom(field.FieldType))
					{
						IList list = (IList)Activator.CreateInstance(field.FieldType);
						foreach (XElement li in child.Elements("li"))
						{
							string cls = (string)li.Attribute("Class");
							list.Add(Make(li, cls == null ? field.FieldType.GetGenericArguments()[0] : TypeNamed(cls)));
						}
						field.SetValue(obj, list);
					}
					else
					{
						// Any other field is set to the element's raw text, so only string fields
						// load here, unlike the game, which parses numbers and other types from
						// the text.
						field.SetValue(obj, child.Value);
					}
				}
				return obj;
			}
			foreach (Def def in ReadXml("Defs").Select(element => (Def)Make(element, TypeNamed(element.Name.LocalName))))
			{
				defs[def.defName] = def;
			}
			crossRefs.ForEach(crossRef => crossRef());
			foreach (StatDef stat in defs.Values.OfType<StatDef>())
			{
				stat.parts?.ForEach(part => part.parentStat = stat);
			}
			foreach (XElement element in ReadXml("Languages", "English", "Keyed"))
			{
				Translator.keyed[element.Name.LocalName] = element.Value;
			}
			foreach (FieldInfo field in types.Where(t => t.IsDefined(typeof(DefOf))).SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static)))
			{
				field.SetValue(null, defs[field.Name]);
			}
			foreach (Type type in types.Where(t => t.IsDefined(typeof(StaticConstructorOnStartup))))
			{
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			}
		}
	}
}
