/*
 * Holds the indices and subindices of an ISDU list, keeps them sorted and checks their numbering
 * before any change is kept. ISDUList is the entry point: AddISDU and RemoveISDU change the list
 * and then validate through ISDUList.Submit or ISDUIndex.Submit. If that validation throws, the
 * change is undone before the exception is rethrown. ISDUIndex.Submit copies its own index number
 * into each subindex and then validates each subindex in turn. Errors are reported as IQException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace IQDevice
{
	/// <summary>
	/// One ISDU index together with its subindices; serialized with its number as a hex text
	/// attribute.
	/// </summary>
	[Serializable]
	public class ISDUIndex
	{
        [XmlElement("SubIndex", typeof(ISDUSubIndex))]
        public List<ISDUSubIndex> ISDUSubIndices = new List<ISDUSubIndex>();

        /// <summary>
        /// Numeric index that other code reads; the XML form goes through IndexStr.
        /// </summary>
        [XmlIgnore]
		public UInt16 Index = 0x123;
		[XmlAttribute("Index")]
        public string IndexStr
        {
			get
			{
				return string.Format("0x{0:x4}", Index);
			}
			set
			{
				if (value.StartsWith("0x"))
				{
					value=value.Remove(0, 2);
					Index = UInt16.Parse(value, System.Globalization.NumberStyles.HexNumber);
				}
				else
				{
					Index = UInt16.Parse(value);
				}
			}
		}
        public override string ToString()
        {
            return IndexStr;
        }

        [XmlIgnore]
        public bool IsExpanded = true;


        /// <summary>
        /// Sorts the subindices and then enforces the numbering rules. An index holds either
        /// subindex 0 alone, or subindices 1..n with no gaps; 1,2,4 fails on the missing 0x03. Once
        /// the numbering passes, it pushes Index into each subindex and validates each one.
        /// </summary>
        public void Submit()
        {
            ISDUSubIndices = ISDUSubIndices.OrderBy(si => si.SubIndex).ToList();
            if (ISDUSubIndices.Count !=ISDUSubIndices.Select(si => si.SubIndex).Distinct().Count())
            {
                throw new IQException("There can not be dupllicated subindices in index "+IndexStr);
            }
            if(ISDUSubIndices.Count == 0 )
            {
                throw new IQException("Index " + IndexStr + " must have minimum one subindex 0");
            }
            // After sorting, a 0 can only be first, so checking element 0 is enough.
            if (ISDUSubIndices[0].SubIndex == 0 && ISDUSubIndices.Count > 1)
            {
                throw new IQException("Index " + IndexStr + " contains subindex 0, but then it can contain only subindex 0");
            }
            if (ISDUSubIndices[0].SubIndex != 0)
            {
                if (ISDUSubIndices[0].SubIndex != 1)
                {
                    throw new IQException("Subinecis should start from 1 in Index " + IndexStr);
                }
                for (int i=1; i < ISDUSubIndices.Count; i++)
                {
                    if (ISDUSubIndices[i].SubIndex != ISDUSubIndices[i - 1].SubIndex + 1)
                    {
                        throw new IQException("Subindex " + string.Format("0x{0:x2}", ISDUSubIndices[i-1].SubIndex + 1) + " is skipped in Index "+IndexStr+". There should be not skipped subindices");
                    }
                }
            }
            foreach (var _subIndices in ISDUSubIndices)
            {
                _subIndices.Index = Index;
                _subIndices.Submit();
            }
        }
    }
	/// <summary>
	/// Top-level list of ISDU indices, kept in ascending index order.
	/// </summary>
	[Serializable]
	public class ISDUList
    {
        [XmlElement("Index", typeof(ISDUIndex))]
        public List<ISDUIndex> ISDUIndices = new List<ISDUIndex>();

        /// <summary>
        /// Validates the subindex on its own, then adds it under its index, creating that index if
        /// needed. It then validates that index. If this fails, it takes the subindex back out, or
        /// removes the whole index when this subindex was its only entry, and rethrows.
        /// </summary>
        public void AddISDU(ISDUSubIndex isdu)
        {
            if (isdu.Index < 4 || isdu.Index == 0x0C)
            {
                throw new IQException("ISDU Indices 0, 1, 2, 3 and 0x0C are reserved for direct page, system command, data storage and device access lock");
            }
            isdu.Submit();
            ISDUIndex ind = ISDUIndices.Find(i => i.Index == isdu.Index);
            if (ind == null)
            {
                ind = new ISDUIndex();
                ind.Index = isdu.Index;
                ISDUIndices.Add(ind);
                // Re-sorting replaces the list object, so callers must not hold an old reference
                // to ISDUIndices.
                ISDUIndices = ISDUIndices.OrderBy(i => i.Index).ToList();
            }
            ind.ISDUSubIndices.Add(isdu);
            try
            {
                ind.Submit();
            }
            catch (Exception)
            {
                if (ind.ISDUSubIndices.Count == 1)
                {
                    ISDUIndices.Remove(ind);
                }
                else
                {
                    ind.ISDUSubIndices.Remove(isdu);
                }
                throw;
            }
        }
        /// <summary>
        /// Subindex 0 removes the whole index; otherwise only the matching subindex is removed. If
        /// that leaves the index empty, the index goes too. Nothing happens when the index is
        /// absent. With isCheck set, the whole list is revalidated and the removal is undone on
        /// failure. For example, removing subindex 2 from 1,2,3 leaves a gap, so the removal is
        /// reverted and the error rethrown.
        /// </summary>
        public void RemoveISDU(UInt16 index, byte subindex, bool isCheck)
        {
            ISDUIndex ind = ISDUIndices.Find(i => i.Index == index);
            ISDUSubIndex ss = null;
            bool removeIndex = false;
            bool removeSubIndex = false;
            if (ind != null)
            {
                if (subindex == 0)
                {
                    removeIndex = true;
                }
                else
                {
				    ss = ind.ISDUSubIndices.Find(i => i.SubIndex == subindex);
					if(ss!=null)
					{
						removeSubIndex = true;
					}
                }
                if (ss == null)
                {
                    removeSubIndex = false;
                }

                if (removeSubIndex)
                {
                    ind.ISDUSubIndices.Remove(ss);
                }
                if (removeIndex || ind.ISDUSubIndices.Count == 0)
                {
                    removeIndex = true;
                    ISDUIndices.Remove(ind);
                }
                try
                {
                    if (isCheck)
                    {
                        Submit();
                    }
                }
                catch (Exception)
                {
                    if (removeIndex)
                    {
                        ISDUIndices.Add(ind);
                        ISDUIndices = ISDUIndices.OrderBy(i => i.Index).ToList();
                    }
                    if (removeSubIndex)
                    {
                        ind.ISDUSubIndices.Add(ss);
                        ind.ISDUSubIndices = ind.ISDUSubIndices.OrderBy(si => si.SubIndex).ToList();
                    }
                    throw;
                }
            }
        }

        public void RemoveAll()
        {
            ISDUIndices.Clear();
        }

        /// <summary>
        /// Rejects duplicate index numbers and then validates every index, which also validates
        /// every subindex.
        /// </summary>
        public void Submit()
        {
            if (ISDUIndices.Count != ISDUIndices.Select(si => si.Index).Distinct().Count())
            {
                throw new IQException("There can not be dupllicated indices in ISDU list");
            }
            foreach (var _Index in ISDUIndices)
            {
                _Index.Submit();
            }
        }
        public void Download()
        {

        }
        public void Upload()
        {

        }
    }
    [Serializable]
    public class IQException : Exception
    {
        public IQException()
        {
        }
        /// <summary>
        /// Every message gets the "IQDevice - " prefix and a trailing period.
        /// </summary>
        public IQException(string message)
            : base("IQDevice - " + message + ".")
        {
        }
    }
}
