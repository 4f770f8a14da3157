/* Stands in for crypt32.dll under Mono (dllmap in App.config): CertGetCertificateContextProperty
 * for CERT_KEY_PROV_INFO_PROP_ID, the key container in Mono's key store that holds the
 * certificate's private key, as certmgr -importKey puts it there: in
 * $XDG_CONFIG_HOME (or ~/.config)/.mono/keypairs/[type][guid][key number].xml, where the
 * container's name is the hex of the hash of the tbsCertificate under the signature's digest and
 * guid the Guid made of the MD5 of that name. FALSE, as on Windows, when the store holds no such
 * key. The certificate context is X509Certificate2.Handle, under Mono a BoringSSL X509* whose DER
 * libmono-btls-shared.so gives. */
#include <dirent.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <openssl/evp.h>
#include <openssl/objects.h>
#include <openssl/x509.h>

#define CERT_KEY_PROV_INFO_PROP_ID 2

typedef struct {
	uint16_t *pwszContainerName;
	uint16_t *pwszProvName;
	uint32_t dwProvType, dwFlags, cProvParam;
	void *rgProvParam;
	uint32_t dwKeySpec;
} CRYPT_KEY_PROV_INFO;

/* The DER of the certificate behind a Mono X509Certificate2.Handle; its length, 0 on failure. */
static int certificate_der(void *x509, unsigned char **der)
{
	static void *btls;
	void *bio;
	void *data;
	int length = 0;
	if (!btls && !(btls = dlopen("libmono-btls-shared.so", RTLD_NOW)))
		return 0;
	void *(*bio_new)(void) = dlsym(btls, "mono_btls_bio_mem_new");
	int (*raw_data)(void *, void *, int) = dlsym(btls, "mono_btls_x509_get_raw_data");
	int (*get_data)(void *, void **) = dlsym(btls, "mono_btls_bio_mem_get_data");
	int (*bio_free)(void *) = dlsym(btls, "mono_btls_bio_free");
	if (!bio_new || !raw_data || !get_data || !bio_free || !(bio = bio_new()))
		return 0;
	if (raw_data(x509, bio, 1) > 0 && (length = get_data(bio, &data)) > 0 && (*der = malloc(length)))
		memcpy(*der, data, length);
	else
		length = 0;
	bio_free(bio);
	return length;
}

/* The lengths of the header and of the whole DER element at p within n bytes; 0 if malformed. */
static size_t element_length(const unsigned char *p, size_t n, size_t *header)
{
	size_t length = 0, i;
	*header = n < 2 || p[1] == 0x80 ? 0 : p[1] < 0x80 ? 2 : 2 + (p[1] & 0x7f);
	for (i = 2; *header > 2 && i < *header && i < n; i++)
		length = length << 8 | p[i];
	length = *header == 2 ? p[1] : length;
	return *header >= 2 && *header <= 6 && *header + length <= n ? *header + length : 0;
}

/* The container name certmgr gives the certificate's key: the hex of the tbsCertificate's hash. */
static int container_name(const unsigned char *der, size_t n, char *name)
{
	const unsigned char *p = der;
	unsigned char hash[EVP_MAX_MD_SIZE];
	unsigned int size = 0, i;
	int digest = NID_undef;
	size_t header, unused, tbs = element_length(der, n, &header) ? element_length(der + header, n - header, &unused) : 0;
	X509 *x = d2i_X509(NULL, &p, n);
	const EVP_MD *md = x && OBJ_find_sigid_algs(X509_get_signature_nid(x), &digest, NULL) ? EVP_get_digestbynid(digest) : NULL;
	X509_free(x);
	if (!md || !tbs || !EVP_Digest(der + header, tbs, hash, &size, md, NULL))
		return 0;
	for (i = 0; i < size; i++)
		sprintf(name + 2 * i, "%02X", hash[i]);
	return 1;
}

/* Finds in Mono's key store the file of the named container; sets its provider type and key number. */
static int find_container(const char *name, int *type, int *number)
{
	unsigned char md5[16];
	char dir[4096], guid[37], file[64];
	const char *config = getenv("XDG_CONFIG_HOME"), *home = getenv("HOME");
	static const int order[16] = { 3, 2, 1, 0, 5, 4, 7, 6, 8, 9, 10, 11, 12, 13, 14, 15 };
	struct dirent *entry;
	DIR *d;
	int i, n, found = 0;
	if (!EVP_Digest(name, strlen(name), md5, NULL, EVP_md5(), NULL))
		return 0;
	for (i = 0, n = 0; i < 16; i++)
		n += sprintf(guid + n, "%s%02x", i == 4 || i == 6 || i == 8 || i == 10 ? "-" : "", md5[order[i]]);
	if (config && *config)
		snprintf(dir, sizeof dir, "%s/.mono/keypairs", config);
	else
		snprintf(dir, sizeof dir, "%s/.config/.mono/keypairs", home ? home : "");
	if (!(d = opendir(dir)))
		return 0;
	while (!found && (entry = readdir(d)))
		found = sscanf(entry->d_name, "[%d][%36[^]]][%d].xm%1[l]", type, file, number, file + 40) == 4 && strcmp(file, guid) == 0;
	closedir(d);
	return found;
}

int CertGetCertificateContextProperty(void *context, uint32_t property, void *data, uint32_t *size)
{
	unsigned char *der = NULL;
	char name[2 * EVP_MAX_MD_SIZE + 1];
	int length = context ? certificate_der(context, &der) : 0, type, number, i;
	int found = property == CERT_KEY_PROV_INFO_PROP_ID && length && container_name(der, length, name) && find_container(name, &type, &number);
	free(der);
	if (!found || !size)
		return 0;
	uint32_t needed = sizeof(CRYPT_KEY_PROV_INFO) + (strlen(name) + 1) * sizeof(uint16_t);
	if (!data || *size < needed) {
		*size = needed;
		return !data;
	}
	CRYPT_KEY_PROV_INFO *info = data;
	memset(info, 0, sizeof *info);
	info->pwszContainerName = (uint16_t *)(info + 1);
	for (i = 0; i == 0 || name[i - 1]; i++)
		info->pwszContainerName[i] = (unsigned char)name[i];
	info->dwProvType = type;
	info->dwKeySpec = number;
	*size = needed;
	return 1;
}
