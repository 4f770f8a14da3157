using System.Security.Cryptography.X509Certificates;

namespace Cryptography2.Certificates
{
    /// <summary>
    /// Budowa ścieżki certyfikacji
    /// </summary>
    public class Chain
    {
        /// <summary>
        /// Metoda budująca ścieżkę certyfikacji z polityką i magazynem ExtraStore ustawionymi w obiekcie chain
        /// </summary>
        /// <param name="chain">Obiekt ścieżki certyfikacji</param>
        /// <param name="certificate">Certyfikat, dla którego budowana jest ścieżka</param>
        /// <returns>Wynik X509Chain.Build</returns>
        public static bool Build(ref X509Chain chain, X509Certificate2 certificate)
        {
            return chain.Build(certificate);
        }
    }
}
