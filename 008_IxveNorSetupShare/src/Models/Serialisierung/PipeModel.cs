using Newtonsoft.Json;
using System;

namespace IxveNor.Setup.Share.Models.Serialisierung
{
	/// <summary>
	/// Wraps an object together with its runtime type and an optional name. The JSON constructor
	/// rebuilds it from name and object.
	/// </summary>
	public class PipeModel
	{
		public Type Typ { get; set; }

		public object Objekt { get; set; }

		public string Name { get; set; }

		public PipeModel(object objekt)
		{
			// A null objekt throws here, because GetType is called on it.
			this.Typ = objekt.GetType();
			this.Objekt = objekt;
		}

		[JsonConstructor]
		public PipeModel(string name, object objekt)
			: this(objekt)
		{
			Name = name;
		}
	}
}
