/*
 * Pairs a display string with an arbitrary tag object, so a list shows the text while the code
 * keeps the object behind it. Both values are set in the constructor and can be replaced later
 * through the properties.
 */
namespace CyvoDor
{
    class SignerComboBoxItem
    {
        #region Private declarations

        private string content = null;
        private object tag = null;

        #endregion

        #region Public properties

        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
            }
        }
        public object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        #endregion

        #region Constructor

        public SignerComboBoxItem(string content, object tag)
        {
            this.content = content;
            this.tag = tag;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// A WinForms ComboBox with no DisplayMember shows each item's ToString result, so the
        /// entry displays Content. A null Content gives null.
        /// </summary>
        public override string ToString()
        {
            return content;
        }

        #endregion
    }
}
