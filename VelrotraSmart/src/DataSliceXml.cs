/*
 * Reads and writes the DataSlice XML format: a DataSlice root holding ColAxis and RowAxis elements
 * of Header and Member elements, and a Cells element with its size in attributes and one Cell per
 * grid position in row-major order. DataSliceReader fills a DataSlice from that format.
 * DataSliceWriter produces it either part by part or cell by cell, keeping flags for whether the
 * root and the Cells element are open so it can close them. XmlNameSpaces holds the namespace URIs
 * that both this format and the XML for Analysis reader use.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Velrotra.Smart
{
	public class XmlNameSpaces
	{
		public const string XmlNs                  = "http://www.w3.org/2000/xmlns/";
		public const string XmlSchema              = "http://www.w3.org/2001/XMLSchema";
		public const string XmlSchemaInstance      = "http://www.w3.org/2001/XMLSchema-instance";
		public const string XmlAnalysisMDDataSet   = "urn:schemas-microsoft-com:xml-analysis:mddataset";
		public const string XmlAnalysisEmpty       = "urn:schemas-microsoft-com:xml-analysis:empty";
	}

	public class DataSliceReader : IDisposable
	{
		public DataSliceReader(XmlReader xmlReader)
		{
			var settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.Schema;
			// The caller's reader is wrapped in a new reader with schema validation turned on;
			// Close closes this wrapper.
			p_XmlReader = XmlReader.Create(xmlReader, settings);
		}

		void IDisposable.Dispose()
		{
			Close();
		}

		public void Close()
		{
			p_XmlReader.Close();
		}

		private void ReadAxis(DataSlice.Axis axis)
		{
			// Each Header becomes one axis header, including one with no Member elements; member
			// flags count as set only when equal to "1", and a fake member keeps only LName and
			// LNum.
			if (p_XmlReader.ReadToDescendant("Header"))
			{
				do
				{
					var members = new List<DataSlice.HeaderMember>();
					if (p_XmlReader.ReadToDescendant("Member"))
					{
						do
						{
							bool tuple = p_XmlReader.GetAttribute("Tuple") == "1";
							bool total = p_XmlReader.GetAttribute("Total") == "1";
							bool fake = p_XmlReader.GetAttribute("Fake") == "1";
							string uName = p_XmlReader.GetAttribute("UName");
							string caption = p_XmlReader.GetAttribute("Caption");
							string lName = p_XmlReader.GetAttribute("LName");
							int lNum = 0;
							if (p_XmlReader.MoveToAttribute("LNum"))
							{
								lNum = p_XmlReader.ReadContentAsInt();
								// Moving back to the element lets ReadToNextSibling continue from
								// the Member element rather than from the attribute.
								p_XmlReader.MoveToElement();
							}
							if (fake)
								members.Add(new DataSlice.HeaderFakeMember(lName, lNum));
							else
								members.Add(new DataSlice.HeaderMember(uName, caption, lName, lNum, tuple, total));
						}
						while (p_XmlReader.ReadToNextSibling("Member"));
					}
					axis.AddHeader(members);
				}
				while (p_XmlReader.ReadToNextSibling("Header"));
			}
		}

		private void ReadCell(out string fmtValue, out object value)
		{
			// Unlike the MDDataSet reader, a missing FmtValue leaves an empty string here.
			fmtValue = "";
			value = null;
			if (!p_XmlReader.IsEmptyElement)
			{
				p_XmlReader.ReadStartElement();
				p_XmlReader.MoveToContent();
				while (p_XmlReader.IsStartElement())
				{
					switch (p_XmlReader.Name)
					{
						case "FmtValue": 
							fmtValue = p_XmlReader.ReadElementContentAsString();
							break;
						case "Value": 
							value = p_XmlReader.ReadElementContentAsObject();
							break;
						default:
							p_XmlReader.Skip();
							break;
					}
					p_XmlReader.MoveToContent();
				}
			}
		}

		private void ReadCells(DataSlice.CellSet cells)
		{
			string fmtValue = "";
			object value = null;
			int c = 0;
			// The grid is sized from the attributes first, with int.Parse throwing if either is
			// missing; the Cell elements are then stored by position, so the nth Cell goes to
			// ordinal n.
			cells.ColCount = int.Parse(p_XmlReader.GetAttribute("ColCount"));
			cells.RowCount = int.Parse(p_XmlReader.GetAttribute("RowCount"));
			if (p_XmlReader.ReadToDescendant("Cell"))
			{
				do
				{
					ReadCell(out fmtValue, out value);
					cells[c].FmtValue = fmtValue;
					cells[c].Value = value;
					c++;
				}
				while (p_XmlReader.ReadToNextSibling("Cell"));
			}
		}

		public bool ReadDataSlice(DataSlice data)
		{
			p_XmlReader.MoveToContent();
			// Returns false without clearing if the first content element is not DataSlice; an
			// empty DataSlice element clears the target and succeeds.
			if (!p_XmlReader.IsStartElement("DataSlice"))
				return false;
			data.Clear();
			if (p_XmlReader.IsEmptyElement)
				return true;
			p_XmlReader.ReadStartElement("DataSlice");
			p_XmlReader.MoveToContent();
			// Children may come in any order, and unknown ones are skipped.
			while (p_XmlReader.IsStartElement())
			{
				switch (p_XmlReader.Name)
				{
					case "ColAxis": 
						ReadAxis(data.ColAxis);
						// Read steps off the position ReadAxis leaves the reader on, so the loop
						// continues at the next sibling.
						p_XmlReader.Read();
						break;
					case "RowAxis": 
						ReadAxis(data.RowAxis);
						p_XmlReader.Read();
						break;
					case "Cells": 
						ReadCells(data.Cells);
						p_XmlReader.Read();
						break;
					default:
						p_XmlReader.Skip();
						break;
				}
				p_XmlReader.MoveToContent();
			}
			p_XmlReader.ReadEndElement();
			return true;
		}

		private XmlReader p_XmlReader;
	}

	public class DataSliceWriter : IDisposable
	{
		public DataSliceWriter(XmlWriter xmlWriter)
		{
			p_XmlWriter = xmlWriter;
		}

		/// <summary>
		/// Only a writer created here is owned, and Close closes the XmlWriter only in that case.
		/// </summary>
		public DataSliceWriter(Stream stream)
		{
			p_XmlWriter = XmlWriter.Create(stream);
			p_OwnWriter = true;
		}

		void IDisposable.Dispose()
		{
			Close();
		}

		public void Close()
		{
			// Ends the document if it is still open, so disposing after StartDataSlice always
			// closes the DataSlice element.
			CloseDataSlice();
			if (p_OwnWriter)
			{
				p_XmlWriter.Close();
				p_OwnWriter = false;
			}
		}

		/// <summary>
		/// Maps a value's runtime type to the XML Schema name written in xsi:type; e.g. sbyte maps
		/// to "byte", the signed schema type, and any unlisted type maps to "string".
		/// </summary>
		private static string ClrTypeToXmlType(Type type)
		{
			if (type == typeof(bool))
				return "boolean";
			else if (type == typeof(byte))
				return "unsignedByte";
			else if (type == typeof(DateTime))
				return "dateTime";
			else if (type == typeof(decimal))
				return "decimal";
			else if (type == typeof(double))
				return "double";
			else if (type == typeof(short))
				return "short";
			else if (type == typeof(int))
				return "int";
			else if (type == typeof(long))
				return "long";
			else if (type == typeof(sbyte))
				return "byte";
			else if (type == typeof(float))
				return "float";
			else if (type == typeof(TimeSpan))
				return "duration";
			else if (type == typeof(ushort))
				return "unsignedShort";
			else if (type == typeof(uint))
				return "unsignedInt";
			else if (type == typeof(ulong))
				return "unsignedLong";
			else
				return "string";
		}

		private void WriteAxis(string axisName, DataSlice.Axis axis)
		{
			p_XmlWriter.WriteStartElement(axisName);
			foreach (DataSlice.Header h in axis)
			{
				p_XmlWriter.WriteStartElement("Header");
				foreach (DataSlice.HeaderMember m in h)
				{
					p_XmlWriter.WriteStartElement("Member");
					// Fake members are written with only LName and LNum, matching what ReadAxis
					// keeps for them.
					if (m.IsFake)
						p_XmlWriter.WriteAttributeString("Fake", "1");
					else
					{
						if (m.TupleMember)
							p_XmlWriter.WriteAttributeString("Tuple", "1");
						if (m.TotalMember)
							p_XmlWriter.WriteAttributeString("Total", "1");
						p_XmlWriter.WriteAttributeString("Caption", m.Caption);
						p_XmlWriter.WriteAttributeString("UName", m.UniqueName);
					}
					p_XmlWriter.WriteAttributeString("LName", m.LevelName);
					p_XmlWriter.WriteStartAttribute("LNum");
					p_XmlWriter.WriteValue(m.LevelNum);
					p_XmlWriter.WriteEndAttribute();
					p_XmlWriter.WriteEndElement();
				}
				p_XmlWriter.WriteEndElement();
			}
			p_XmlWriter.WriteEndElement();
		}

		public void CloseDataSlice()
		{
			// The p_Closed guard lets DataSlice.Save call this and then Close call it again
			// without ending the element twice.
			if (!p_Closed)
			{
				if (p_CellSet)
					CloseCellSet();
				p_XmlWriter.WriteEndElement();
				p_XmlWriter.WriteEndDocument();
				p_Closed = true;
			}
		}

		public void StartDataSlice()
		{
			p_CellOrdinal = 0;
			p_Closed = false;
			p_CellSet = false;
			p_XmlWriter.WriteStartDocument();
			p_XmlWriter.WriteStartElement("DataSlice");
			// Declaring the xs and xsi prefixes on the root lets each Value element write xsi:type
			// with an xs-qualified name.
			p_XmlWriter.WriteAttributeString("xs", XmlNameSpaces.XmlNs, XmlNameSpaces.XmlSchema);
			p_XmlWriter.WriteAttributeString("xsi", XmlNameSpaces.XmlNs, XmlNameSpaces.XmlSchemaInstance);
		}

		public void CloseCellSet()
		{
			if (p_CellSet)
				p_XmlWriter.WriteEndElement();
			p_CellSet = false;
		}

		public void StartCellSet(int colCount, int rowCount)
		{
			p_XmlWriter.WriteStartElement("Cells");
			p_XmlWriter.WriteAttributeString("ColCount", colCount.ToString());
			p_XmlWriter.WriteAttributeString("RowCount", rowCount.ToString());
			p_CellOrdinal = 0;
			p_CellSet = true;
		}

		public void WriteAxes(DataSlice.Axis colAxis, DataSlice.Axis rowAxis)
		{
			// Opens the document if needed and closes an open Cells element first, since axes sit
			// beside Cells under the root.
			if (p_Closed)
				StartDataSlice();
			if (p_CellSet)
				CloseCellSet();
			WriteAxis("ColAxis", colAxis);
			WriteAxis("RowAxis", rowAxis);
		}

		public void WriteCell(string fmtValue, object value)
		{
			WriteCell(p_CellOrdinal, fmtValue, value);
		}

		public void WriteCell(int ordinal, string fmtValue, object value)
		{
			// Skipped ordinals are filled with empty Cell elements, because the reader places
			// cells by position; e.g. ordinal 3 right after StartCellSet first writes empty cells
			// 0 to 2. An ordinal below the counter is written at the counter's position.
			while (p_CellOrdinal < ordinal)
				WriteCell(p_CellOrdinal, "", null);
			p_CellOrdinal++;
			p_XmlWriter.WriteStartElement("Cell");
			// Empty text and null values are left out, which ReadCell reads back as an empty
			// string and null.
			if (!string.IsNullOrEmpty(fmtValue))
				p_XmlWriter.WriteElementString("FmtValue", fmtValue);
			if (value != null)
			{
				p_XmlWriter.WriteStartElement("Value");
				p_XmlWriter.WriteStartAttribute("type", XmlNameSpaces.XmlSchemaInstance);
				p_XmlWriter.WriteQualifiedName(ClrTypeToXmlType(value.GetType()), XmlNameSpaces.XmlSchema);
				p_XmlWriter.WriteEndAttribute();
				p_XmlWriter.WriteValue(value);
				p_XmlWriter.WriteEndElement();
			}
			p_XmlWriter.WriteEndElement();
		}

		public void WriteCellSet(DataSlice.CellSet cells)
		{
			StartCellSet(cells.ColCount, cells.RowCount);
			// Writes all ColCount * RowCount positions in row-major order, each at the running
			// counter.
			for (var c = 0; c < cells.ColCount * cells.RowCount; c++)
			{
				var cell = cells[c];
				WriteCell(cell.FmtValue, cell.Value);
			}
			CloseCellSet();
		}

		private XmlWriter p_XmlWriter;

		private int p_CellOrdinal;

		private bool p_CellSet;

		private bool p_OwnWriter;

		/// <summary>
		/// Starts true so that WriteAxes opens the document itself when StartDataSlice was not
		/// called.
		/// </summary>
		private bool p_Closed = true;
	}
}
