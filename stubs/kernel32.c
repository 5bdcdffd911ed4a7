/* STAND-IN for Windows' kernel32 GetPrivateProfileString, which IniFile calls to read each
 * favorite's [InternetShortcut] URL=. Built to libkernel32.so beside Ixnelix.exe, where Mono
 * looks first for DllImport("kernel32"); its ANSI strings are UTF-8 under Mono. */
#include <stdio.h>
#include <string.h>
#include <ctype.h>

static char *trim(char *s)
{
	char *end;
	while (isspace((unsigned char)*s))
		s++;
	end = s + strlen(s);
	while (end > s && isspace((unsigned char)end[-1]))
		*--end = 0;
	return s;
}

/* Looks up key in [section] of the file; copies the value, else def, into ret. */
static size_t lookup(const char *section, const char *key, const char *def, char *ret, size_t size, const char *path)
{
	char line[4096], *value = NULL;
	int in_section = 0;
	FILE *f = fopen(path, "r");
	if (f) {
		while (!value && fgets(line, sizeof line, f)) {
			char *s = trim(line), *eq;
			if (*s == '[') {
				char *close = strchr(s, ']');
				if (close)
					*close = 0;
				in_section = strcasecmp(s + 1, section) == 0;
			} else if (in_section && (eq = strchr(s, '=')) != NULL) {
				*eq = 0;
				if (strcasecmp(trim(s), key) == 0)
					value = trim(eq + 1);
			}
		}
		fclose(f);
	}
	if (!value)
		value = (char *)(def ? def : "");
	strncpy(ret, value, size - 1);
	ret[size - 1] = 0;
	return strlen(ret);
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
	return (int)lookup(section, key, def, ret, (size_t)size, path);
}
