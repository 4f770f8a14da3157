using System.Security.Cryptography.X509Certificates;

namespace Cryptography2.Certificates
{
    /// <summary>
    /// Nazwa wyróżniająca X.500 podmiotu lub wystawcy certyfikatu
    /// </summary>
    public class X500CertificateName
    {
        private X500DistinguishedName name;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name">Nazwa wyróżniająca X.500</param>
        public X500CertificateName(X500DistinguishedName name)
        {
            this.name = name;
        }

        /// <summary>
        /// Nazwa wyróżniająca w postaci łańcucha (jak X500DistinguishedName.Name)
        /// </summary>
        public string Name
        {
            get { return name.Name; }
        }

        /// <summary>
        /// Metoda zwracająca nazwę wyróżniającą w postaci do wyświetlenia
        /// </summary>
        /// <param name="multiLine">True - każdy element nazwy w osobnym wierszu</param>
        /// <returns>Sformatowana nazwa</returns>
        public string Format(bool multiLine)
        {
            return name.Format(multiLine);
        }
    }
}
