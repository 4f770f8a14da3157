/* Stands in for urlmon.dll under Mono (dllmap in App.config). FindMimeFromData: the MIME type of
 * the data by its first bytes, else of the URL or file name by its extension (/etc/mime.types, see
 * mime.h), else the proposed one, else plain text or octet-stream by the data, else E_FAIL; Mono
 * passes the strings as UTF-16 (LPWStr). IsValidURL: the URL syntax of RFC 3986 (a scheme, no
 * empty authority after "//", only the allowed characters and %-escapes; characters beyond ASCII
 * pass, as in an IRI); Mono passes this string as UTF-8 (LPTStr). */
#include <ctype.h>
#include <stdint.h>
#include <stdlib.h>
#include "mime.h"

#define S_OK 0
#define S_FALSE 1
#define E_FAIL ((int32_t)0x80004005)
#define E_OUTOFMEMORY ((int32_t)0x8007000E)
#define E_INVALIDARG ((int32_t)0x80070057)

static const struct { const char *magic; size_t length; const char *mime; } signatures[] = {
	{ "%PDF-", 5, "application/pdf" }, { "\x89PNG", 4, "image/png" }, { "GIF8", 4, "image/gif" },
	{ "\xFF\xD8\xFF", 3, "image/jpeg" }, { "PK\x03\x04", 4, "application/x-zip-compressed" }, { "<?xml", 5, "text/xml" },
};

int32_t FindMimeFromData(void *bc, const uint16_t *url, const unsigned char *buffer, uint32_t size,
	const uint16_t *proposed, uint32_t flags, uint16_t **mime_out, uint32_t reserved)
{
	char mime[256] = "", ext[32] = "";
	const uint16_t *dot = NULL;
	size_t i, length;
	if ((!url && !buffer) || !mime_out)
		return E_INVALIDARG;
	for (i = 0; buffer && !*mime && i < sizeof signatures / sizeof *signatures; i++)
		if (size >= signatures[i].length && memcmp(buffer, signatures[i].magic, signatures[i].length) == 0)
			snprintf(mime, sizeof mime, "%s", signatures[i].mime);
	for (; url && *url; url++)
		dot = *url == '.' ? url : *url == '/' || *url == '\\' ? NULL : dot;
	for (i = 0; dot && dot[i + 1] && i < sizeof ext - 1; i++)
		ext[i] = dot[i + 1] < 0x80 ? dot[i + 1] : '?';
	if (!*mime && !mime_of_extension(ext, mime, sizeof mime) && buffer && !proposed) {
		for (i = 0; i < size && (isprint(buffer[i]) || isspace(buffer[i]) || buffer[i] >= 0x80); i++)
			;
		snprintf(mime, sizeof mime, "%s", i == size ? "text/plain" : "application/octet-stream");
	}
	/* Mono frees with free() whatever string is left in *mime_out, also the one it passed in,
	 * which it did not allocate so: a failure leaves a copy of its own there. */
	if (!*mime && !proposed && !*mime_out)
		return E_FAIL;
	const uint16_t *wide = *mime ? NULL : proposed ? proposed : *mime_out;
	for (length = 0; wide ? wide[length] != 0 : mime[length] != 0; length++)
		;
	if (!(*mime_out = malloc((length + 1) * sizeof(uint16_t))))
		return E_OUTOFMEMORY;
	for (i = 0; i <= length; i++)
		(*mime_out)[i] = wide ? wide[i] : (unsigned char)mime[i];
	return *mime || proposed ? S_OK : E_FAIL;
}

int32_t IsValidURL(void *bc, const char *url, uint32_t reserved)
{
	const char *c = url;
	if (!url || reserved)
		return E_INVALIDARG;
	if (!isalpha((unsigned char)*c))
		return S_FALSE;
	while (isalnum((unsigned char)*c) || *c == '+' || *c == '-' || *c == '.')
		c++;
	if (*c++ != ':' || !*c)
		return S_FALSE;
	if (c[0] == '/' && c[1] == '/' && strchr("/?#", c[2]) && strncasecmp(url, "file:", 5) != 0)
		return S_FALSE;
	for (; *c; c++)
		if (*c == '%' ? !isxdigit((unsigned char)c[1]) || !isxdigit((unsigned char)c[2])
			: (unsigned char)*c < 0x80 && !isalnum((unsigned char)*c) && !strchr("-._~:/?#[]@!$&'()*+,;=", *c))
			return S_FALSE;
	return S_OK;
}
