/*
 * Accumulates elapsed time and call counts per string id and appends a summary to a text writer or
 * file. Start and Stop calls for the same id nest: only the outermost pair counts as one call and
 * adds its elapsed time.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Velrotra.Smart
{
	public class Profiler
	{
		private Dictionary<string, Item> p_Items = new Dictionary<string, Item>();

		public class Item
		{
			private int p_Count;
			private int p_Started;
			private long p_Ticks;

			public void Start()
			{
				if(p_Started == 0)
				{
					p_Count++;
					// Subtracting the tick count at start and adding it at stop leaves the elapsed
					// milliseconds in p_Ticks; while an item is running, its total still holds the
					// pending negative term.
					p_Ticks -= Environment.TickCount;
				}
				p_Started++;
			}

			public void Stop()
			{
				if(p_Started > 0)
				{
					p_Started--;
					if(p_Started == 0)
					{
						p_Ticks += Environment.TickCount;
					}
				}
			}

			public int Count
			{
				get { return p_Count; }
			}

			public int Milliseconds
			{
				get { return (int)p_Ticks; }
			}
		}

		public void Start(string id)
		{
			Item item;
			if(!p_Items.TryGetValue(id, out item))
			{
				item = new Item();
				p_Items.Add(id, item);
			}
			item.Start();
		}

		public void Stop(string id)
		{
			// Throws KeyNotFoundException for an id that was never started.
			p_Items[id].Stop();
		}

		public void WriteTo(TextWriter writer)
		{
			writer.WriteLine("------------------------------");
			writer.WriteLine(DateTime.Now);
			foreach(KeyValuePair<string, Item> kvp in p_Items)
				writer.WriteLine(String.Format("{0}: {1} / {2} = {3:F1}", kvp.Key, kvp.Value.Milliseconds, kvp.Value.Count, (double)kvp.Value.Milliseconds / kvp.Value.Count));
		}

		private static object fileLock = new object();

		public void WriteTo(string fileName)
		{
			// The static lock serializes appends from all profiler instances.
			lock(fileLock)
				using(TextWriter writer = new StreamWriter(new FileStream(fileName, FileMode.Append)))
					WriteTo(writer);
		}
	}
}
