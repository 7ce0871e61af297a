/*
 * Stand-in for Windows' kernel32.dll under Mono on Linux: GetPrivateProfileString, which reads a
 * key of an ini file's section as Windows does (names match without regard to case, blanks
 * around names and values are dropped). The path may come with backslashes.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *Trim(char *s)
{
    char *end;

    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = 0;
    return s;
}

static int Copy(char *returned, int size, const char *value)
{
    if (size <= 0)
        return 0;
    returned[0] = 0;
    strncat(returned, value, size - 1);
    return (int)strlen(returned);
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
    char *returned, int size, const char *fileName)
{
    char path[4096], line[4096], *p, *name, *eq;
    int inSection = 0;
    FILE *file;

    if (fileName == NULL || section == NULL || key == NULL)
        return Copy(returned, size, def ? def : "");
    path[0] = 0;
    strncat(path, fileName, sizeof(path) - 1);
    for (p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    file = fopen(path, "r");
    if (file == NULL)
        return Copy(returned, size, def ? def : "");
    while (fgets(line, sizeof(line), file) != NULL)
    {
        name = Trim(line);
        if (*name == '[')
        {
            p = strchr(name, ']');
            if (p != NULL)
                *p = 0;
            inSection = strcasecmp(Trim(name + 1), section) == 0;
        }
        else if (inSection && *name != ';' && (eq = strchr(name, '=')) != NULL)
        {
            *eq = 0;
            if (strcasecmp(Trim(name), key) == 0)
            {
                fclose(file);
                return Copy(returned, size, Trim(eq + 1));
            }
        }
    }
    fclose(file);
    return Copy(returned, size, def ? def : "");
}
