/* Stand-in for StrCmpLogicalW of Windows' shlwapi.dll, which the application edit strategy calls to
   order version and edition names; Mono on Linux has no shlwapi. It compares two UTF-16 strings as
   Windows Explorer orders names: runs of digits by their numeric value, other characters without
   regard to case. Built into libshlwapi.so beside Welrotec.Web.Logic.dll, which maps the DLL to it. */
#include <stdint.h>

static int is_digit(uint16_t c)
{
    return c >= '0' && c <= '9';
}

static uint16_t upper(uint16_t c)
{
    return (c >= 'a' && c <= 'z') ? (uint16_t)(c - 'a' + 'A') : c;
}

int StrCmpLogicalW(const uint16_t *a, const uint16_t *b)
{
    while (*a && *b)
    {
        if (is_digit(*a) && is_digit(*b))
        {
            const uint16_t *ea = a, *eb = b;
            while (*a == '0') a++;
            while (*b == '0') b++;
            ea = a; eb = b;
            while (is_digit(*ea)) ea++;
            while (is_digit(*eb)) eb++;
            if ((ea - a) != (eb - b))
            {
                return (ea - a) < (eb - b) ? -1 : 1;
            }
            for (; a < ea; a++, b++)
            {
                if (*a != *b)
                {
                    return *a < *b ? -1 : 1;
                }
            }
            continue;
        }
        if (upper(*a) != upper(*b))
        {
            return upper(*a) < upper(*b) ? -1 : 1;
        }
        a++;
        b++;
    }
    return *a ? 1 : (*b ? -1 : 0);
}
