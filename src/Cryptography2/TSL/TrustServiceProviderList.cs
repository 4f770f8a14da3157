using System.Collections;
namespace Cryptography2.TSL
{
	/// <summary>
	/// The typed indexer and Add only narrow the interface. The inherited ArrayList members still
	/// accept any object, and reading a non-provider element through this indexer throws
	/// InvalidCastException.
	/// </summary>
	public class TrustServiceProviderList : ArrayList
	{

		/// <summary>Gets or sets the member at the specified index.</summary>
		new public TrustServiceProvider this[int index]  
		{
			get  {  return((TrustServiceProvider)base[index]);   }
        
			set  {   base[index] = value;   }
		}

		//Add an item of the proper type.
		public TrustServiceProvider Add(TrustServiceProvider objectToAdd)
		{
			base.Add(objectToAdd);
			return (objectToAdd);
		}

		//Create an instance of the item type
		public TrustServiceProvider Add()  
		{
			return Add(new TrustServiceProvider());
		}
	}
}
