/*
 * Parses an XML for Analysis response into a DataSlice, or turns an error response into an
 * exception. ReadMDDataSet drives the pass: ReadStartOfMDDataSet finds the result root, ReadMDAxes
 * fills the column and row axes from Axis0 and Axis1, the grid is sized from the axis counts, and
 * ReadFirstMDCell with ReadNextMDCell walk CellData, storing each cell at its CellOrdinal. Each
 * step moves the one wrapped reader forward, so the public steps have to run in that order.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.ServiceModel;
using System.Collections.Generic;

namespace Velrotra.Smart
{
	public class XmlAnalysisException : Exception
	{
		/// <summary>
		/// The message is each error's description followed by CRLF, one per line.
		/// </summary>
		private static string ComposeError(List<XmlAnalysisError> errors)
		{
			var builder = new StringBuilder();
			foreach (var error in errors)
			{
				builder.Append(error.Description);
				builder.Append("\r\n");
			}
			return builder.ToString();
		}

		public XmlAnalysisException(List<XmlAnalysisError> errors)
			: base (ComposeError(errors))
		{
			Errors = errors;
		}

		public readonly IEnumerable<XmlAnalysisError> Errors;
	}

	public class XmlAnalysisReader : IDisposable
	{
		public XmlAnalysisReader(XmlReader xmlReader)
		{
			// The caller's reader is wrapped in a new reader with schema validation turned on;
			// Close closes this wrapper.
			var settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.Schema;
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

		private void ReadMDAxis(DataSlice.Axis axis)
		{
			// Each Tuple becomes one header; a tuple whose members are all empty Member elements
			// adds nothing.
			var tupleMembers = new List<DataSlice.HeaderMember>();
			if (p_XmlReader.ReadToDescendant("Tuples"))
			{
				if (p_XmlReader.ReadToDescendant("Tuple"))
				{
					do
					{
						tupleMembers.Clear();
						ReadMDTuple(tupleMembers);
						if (tupleMembers.Count > 0)
							axis.AddHeader(tupleMembers);
					}
					while (p_XmlReader.ReadToNextSibling("Tuple"));
				}
				// The empty loop only moves the reader through further Tuples siblings; their
				// content is not read.
				do
				{}
				while (p_XmlReader.ReadToNextSibling("Tuples"));
			}
		}

		private void ReadMDCell(out int cellOrdinal, out string fmtValue, out object value)
		{
			// CellOrdinal is parsed with int.Parse, so a missing or non-numeric attribute throws;
			// unknown child elements are skipped.
			cellOrdinal = int.Parse(p_XmlReader.GetAttribute("CellOrdinal"));
			fmtValue = null;
			value = null;
			if (!p_XmlReader.IsEmptyElement)
			{
				p_XmlReader.ReadStartElement("Cell");
				p_XmlReader.MoveToContent();
				while (p_XmlReader.IsStartElement())
				{
					switch (p_XmlReader.Name)
					{
						case "FmtValue": 
							fmtValue = p_XmlReader.ReadElementString();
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

		private void ReadMDErrors(List<XmlAnalysisError> errors)
		{
			// Skips siblings until Messages, then adds one entry per Error child; an ErrorCode
			// that does not parse becomes 0.
			XmlAnalysisError error = new XmlAnalysisError();
			while (p_XmlReader.IsStartElement())
			{
				if (p_XmlReader.Name == "Messages")
				{
					if (p_XmlReader.ReadToDescendant("Error"))
					{
						do
						{
							uint.TryParse(p_XmlReader.GetAttribute("ErrorCode"), out error.ErrorCode);
							error.Description = p_XmlReader.GetAttribute("Description");
							errors.Add(error);
						}
						while (p_XmlReader.ReadToNextSibling("Error"));
					}
					p_XmlReader.Read();
					p_XmlReader.MoveToContent();
					break;
				}
				p_XmlReader.Skip();
				p_XmlReader.MoveToContent();
			}
		}

		/// <summary>
		/// Child elements may come in any order; a missing UName, Caption or LName stays an empty
		/// string and LNum stays 1. Every member read here is marked as a tuple member.
		/// </summary>
		private void ReadMDTuple(List<DataSlice.HeaderMember> members)
		{
			if (p_XmlReader.ReadToDescendant("Member"))
			{
				do
				{
					// Empty <Member/> element can be used for
					// non existing dimension content
					if (!p_XmlReader.IsEmptyElement)
					{
						string uName = "";
						string caption = "";
						string lName = "";
						int lNum = 1;
						p_XmlReader.ReadStartElement("Member");
						p_XmlReader.MoveToContent();
						while (p_XmlReader.IsStartElement())
						{
							switch (p_XmlReader.Name)
							{
								case "UName": 
									uName = p_XmlReader.ReadElementString();
				 					break;
								case "Caption": 
									caption = p_XmlReader.ReadElementString();
									break;
								case "LName": 
									lName = p_XmlReader.ReadElementString();
									break;
								case "LNum": 
									lNum = p_XmlReader.ReadElementContentAsInt();
									break;
								default:
									p_XmlReader.Skip();
									break;
							}
							p_XmlReader.MoveToContent();
						}
						members.Add(new DataSlice.HeaderMember(uName, caption, lName, lNum, true));
					}
				}
				while (p_XmlReader.ReadToNextSibling("Member"));
			}
		}

		public bool ReadStartOfMDDataSet()
		{
			// Scans every root element in turn: an mddataset root is entered and true returned, an
			// empty-namespace root is read for its error messages and thrown as
			// XmlAnalysisException, and any other root is skipped. False means no root matched.
			while (p_XmlReader.ReadToFollowing("root"))
			{
				if (p_XmlReader.NamespaceURI == XmlNameSpaces.XmlAnalysisMDDataSet)
				{
					p_XmlReader.ReadStartElement();
					p_XmlReader.MoveToContent();
					return true;
				}
				else if (p_XmlReader.NamespaceURI == XmlNameSpaces.XmlAnalysisEmpty)
				{
					p_XmlReader.ReadStartElement();
					p_XmlReader.MoveToContent();
					var errors = new List<XmlAnalysisError>();
					ReadMDErrors(errors);
					throw new XmlAnalysisException(errors);
				}
				p_XmlReader.Skip();
			}
			return false;
		}

		public void ReadEndOfMDDataSet()
		{
			// Skips whatever follows the cell data, then consumes the root's end tag.
			while (p_XmlReader.IsStartElement())
			{
				p_XmlReader.Skip();
				p_XmlReader.MoveToContent();
			}
			p_XmlReader.ReadEndElement();
		}

		public bool ReadMDAxes(DataSlice.Axis colAxis, DataSlice.Axis rowAxis)
		{
			// Axis0 goes to the columns and Axis1 to the rows; an axis without tuples gets one
			// empty header, so a single-value result still yields a 1 by 1 grid.
			if (ReadMDAxes(new DataSlice.Axis[] { colAxis, rowAxis }))
			{
				// Give temporary headers for empty axes
				if (colAxis.Count == 0)
					colAxis.AddHeader(new DataSlice.Header());
				if (rowAxis.Count == 0)
					rowAxis.AddHeader(new DataSlice.Header());
				return true;
			}
			return false;
		}

		/// <summary>
		/// Skips siblings until Axes; an Axis named AxisN with N below axes.Length fills axes[N],
		/// and others, such as Axis2 here or a name not starting with Axis, are passed over.
		/// Returns false if there is no Axes element.
		/// </summary>
		public bool ReadMDAxes(DataSlice.Axis[] axes)
		{
			while (p_XmlReader.IsStartElement())
			{
				if (p_XmlReader.Name == "Axes")
				{
					if (p_XmlReader.ReadToDescendant("Axis"))
					{
						do
						{
							string name = p_XmlReader.GetAttribute("name");
							int k;
							if (name.StartsWith("Axis") && int.TryParse(name.Substring(4), out k) && k < axes.Length)
								ReadMDAxis(axes[k]);
						}
						while (p_XmlReader.ReadToNextSibling("Axis"));
					}
					p_XmlReader.Read();
					return true;
				}
				p_XmlReader.Skip();
				p_XmlReader.MoveToContent();
			}
			return false;
		}

		public bool ReadFirstMDCell(ref int cellOrdinal, ref string fmtValue, ref object value)
		{
			// An empty CellData is stepped into and the search goes on; false means no Cell was
			// found.
			while (p_XmlReader.IsStartElement())
			{
				if (p_XmlReader.Name == "CellData")
				{
					if (p_XmlReader.ReadToDescendant("Cell")) {
						ReadMDCell(out cellOrdinal, out fmtValue, out value);
						return true;
					}
					else
						p_XmlReader.Read();
				}
				else
					p_XmlReader.Skip();
				p_XmlReader.MoveToContent();
			}
			return false;
		}

		public bool ReadNextMDCell(ref int cellOrdinal, ref string fmtValue, ref object value)
		{
			if (p_XmlReader.ReadToNextSibling("Cell"))
			{
				ReadMDCell(out cellOrdinal, out fmtValue, out value);
				return true;
			}
			else
			{
				// At the end of the cells, Read moves past the CellData end tag so
				// ReadEndOfMDDataSet continues from there.
				p_XmlReader.Read();
				return false;
			}
		}

		public bool ReadMDDataSet(DataSlice data)
		{
			if (!ReadStartOfMDDataSet())
				return false;
			data.Clear();
			ReadMDAxes(data.ColAxis, data.RowAxis);
			// Grid size follows the axis header counts; e.g. 3 column tuples and 5 row tuples give
			// 15 cells.
			data.Cells.ColCount = data.ColAxis.Count;
			data.Cells.RowCount = data.RowAxis.Count;
			string fmtValue = "";
			object value = null;
			int c = 0;
			if (ReadFirstMDCell(ref c, ref fmtValue, ref value))
			{
				do
				{
					// Row-major mapping: ordinal 7 with 3 columns is row 2, column 1. Cells absent
					// from the response keep a null value and empty text, while a present cell
					// without FmtValue stores null there.
					var cell = data.Cells[c];
					cell.Value = value;
					cell.FmtValue = fmtValue;
				}
				while (ReadNextMDCell(ref c, ref fmtValue, ref value));
			}
			ReadEndOfMDDataSet();
			return true;
		}

		private XmlReader p_XmlReader;
	}
}
