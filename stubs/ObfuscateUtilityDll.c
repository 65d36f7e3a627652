/*
 * Stand-in for the native ObfuscateUtilityDll.dll, which can't be had here. It only checks that the
 * bin file can be opened and leaves the module bytes as they are: it decodes nothing.
 */
#include <stdio.h>
#include <string.h>

/*
 * Opens the bin file, its backslashes read as '/': when it can't, sets nErrNumber to -1 and returns
 * false; else sets 0 and returns true, with arrData and narrDataLen untouched.
 */
int fnResolveAssembly(const char *cBinFileName, unsigned char *arrData, int *narrDataLen, int *nErrNumber)
{
	char path[4096];
	char *p;
	FILE *file;

	strncpy(path, cBinFileName, sizeof(path) - 1);
	path[sizeof(path) - 1] = '\0';
	for (p = path; *p; p++)
	{
		if (*p == '\\')
			*p = '/';
	}
	file = fopen(path, "rb");
	if (file == NULL)
	{
		*nErrNumber = -1;
		return 0;
	}
	fclose(file);
	*nErrNumber = 0;
	return 1;
}
