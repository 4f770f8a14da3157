/*
 * Stores EncapsulatedX509Certificate objects in an ArrayList behind the ICollection interface,
 * with a hand-written enumerator and a static ReadOnly factory.
 */
using System;
using System.Collections;

namespace XAdES
{
	public class EncapsulatedX509CertificateCollection : ICollection
	{
		private ArrayList certificates;

		/// <summary>
		/// The result shares the source's list through an ArrayList.ReadOnly view. Certificates
		/// added to the source later appear in it, while Add on the result throws
		/// NotSupportedException.
		/// </summary>
		public static EncapsulatedX509CertificateCollection ReadOnly(EncapsulatedX509CertificateCollection certificates)
		{
			EncapsulatedX509CertificateCollection readOnlyCertificates = new EncapsulatedX509CertificateCollection();
			if (certificates.certificates != null)
			{
				readOnlyCertificates.certificates = ArrayList.ReadOnly(certificates.certificates);
			}
			else
			{
				readOnlyCertificates.certificates = ArrayList.ReadOnly(new ArrayList());
			}
            return readOnlyCertificates;
		}

		public EncapsulatedX509CertificateCollection()
		{
			certificates = new ArrayList();
		}

		public virtual int Add(EncapsulatedX509Certificate certificate)
		{
			return certificates.Add(certificate);
		}

		public object this[int index] { get { return certificates[index]; }
										set { certificates[index] = value; } }

		/// <summary>
		/// Casts each stored item to EncapsulatedX509Certificate and writes it into the target
		/// array from index upward.
		/// </summary>
		public virtual void CopyTo(Array certificates, int index)
		{
			foreach (EncapsulatedX509Certificate certificate in this.certificates)
			{
				certificates.SetValue(certificate, index);
				index++;
			}
		}

		public virtual IEnumerator GetEnumerator()
		{
			return new Enumerator(certificates);
		}

		public class Enumerator : IEnumerator
		{
			private ArrayList certificates;
			private int Cursor;

			public Enumerator(ArrayList certificates)
			{
				this.certificates = certificates;
				this.Cursor = -1;
			}

			void System.Collections.IEnumerator.Reset()
			{
				this.Cursor = -1;
			}

			/// <summary>
			/// The cursor stops at Count, so every call after the end returns false. Example with
			/// two items: successive calls give cursor 0 and true, 1 and true, then 2 and false.
			/// </summary>
			bool System.Collections.IEnumerator.MoveNext()
			{
				if (this.Cursor < certificates.Count)
				{
					this.Cursor++;
				}
				return (this.Cursor != certificates.Count);
			}

			object System.Collections.IEnumerator.Current
			{
				get
				{
					// There is no current item before the first MoveNext (cursor -1) or once the
					// cursor is past the end.
					if ((this.Cursor < 0) || (this.Cursor == certificates.Count))
					{
						throw new InvalidOperationException();
					}
					return certificates[this.Cursor];
				}
			}
		}

		public virtual bool IsSynchronized
		{
			get
			{
                return false;
			}
		}

		public virtual object SyncRoot
		{
			get
			{
				return this;
			}
		}

		public virtual int Count
		{
			get
			{
				return certificates.Count;
			}
		}
	}
}
