/*
 * A non-generic collection of DataObjectFormat entries backed by an ArrayList, with its own
 * enumerator and a read-only view. ReadOnly wraps the same underlying list, so the view reflects
 * later additions to the source while refusing writes.
 */
using System;
using System.Collections;

namespace XAdES
{
	public class DataObjectFormatCollection: ICollection
	{
        private ArrayList dataObjectFormats;

        /// <summary>
        /// ArrayList.ReadOnly wraps the list rather than copying it, so Add or the indexer setter
        /// on the result throws NotSupportedException.
        /// </summary>
        public static DataObjectFormatCollection ReadOnly(DataObjectFormatCollection dataObjectFormats)
        {
            DataObjectFormatCollection dataObjectFormatCollection = new DataObjectFormatCollection();

            if (dataObjectFormats.dataObjectFormats != null)
            {
                dataObjectFormatCollection.dataObjectFormats = ArrayList.ReadOnly(dataObjectFormats.dataObjectFormats);
            }
            else
            {
                dataObjectFormatCollection.dataObjectFormats = ArrayList.ReadOnly(new ArrayList());
            }

            return dataObjectFormatCollection;
        }

        public DataObjectFormatCollection()
        {
            this.dataObjectFormats = new ArrayList();
        }

        public virtual int Add(DataObjectFormat dataObjectFormat)
        {
            return this.dataObjectFormats.Add(dataObjectFormat);
        }

				public DataObjectFormat this[int index]
        {
            get { return (DataObjectFormat)this.dataObjectFormats[index]; }
            set { this.dataObjectFormats[index] = value; }
        }


        /// <summary>
        /// Writes the entries in order starting at index. The target must have room, because
        /// Array.SetValue throws on an index past its end.
        /// </summary>
        public virtual void CopyTo(Array dataObjectFormats, int index)
        {
            foreach (DataObjectFormat dataObjectFormat in this.dataObjectFormats)
            {
                dataObjectFormats.SetValue(dataObjectFormat, index);
                index++;
            }
        }

        public virtual IEnumerator GetEnumerator()
        {
            return new Enumerator(this.dataObjectFormats);
        }

        /// <summary>
        /// Reads the list directly and keeps no version, so changes made during enumeration are not
        /// detected.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private ArrayList dataObjectFormats;

            /// <summary>
            /// A value of -1 means before the first entry; Count means past the last.
            /// </summary>
            private int Cursor;

            public Enumerator(ArrayList dataObjectFormats)
            {
                this.dataObjectFormats = dataObjectFormats;
                this.Cursor = -1;
            }

            void IEnumerator.Reset()
            {
                this.Cursor = -1;
            }

            bool IEnumerator.MoveNext()
            {
                // The cursor stops at Count, so further calls after the end keep returning false.
                if (this.Cursor < this.dataObjectFormats.Count)
                {
                    this.Cursor++;
                }

                return this.Cursor != this.dataObjectFormats.Count;
            }

            Object IEnumerator.Current
            {
                get
                {
                    // Current throws before the first MoveNext and after enumeration ends.
                    if (this.Cursor < 0 || this.Cursor == this.dataObjectFormats.Count)
                    {
                        throw new InvalidOperationException();
                    }

                    return this.dataObjectFormats[this.Cursor];
                }
            }
        }

        public virtual bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// The collection itself serves as the lock object; nothing here locks it.
        /// </summary>
        public virtual object SyncRoot
        {
            get { return this; }
        }

        public virtual int Count
        {
            get { return this.dataObjectFormats.Count; }
        }


	}
}
