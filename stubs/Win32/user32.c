/*
 * Stand-in for Windows' user32.dll under Mono on Linux: the window functions that
 * PyXML2Word.WinApi.NativeMethods imports, over the X display's top-level windows and their
 * titles. X has no window classes of Windows' kind, so FindWindow matches by title alone.
 */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <string.h>

typedef int (*IECallBack)(int hwnd, int lParam);

static int IgnoreXError(Display *display, XErrorEvent *event)
{
    return 0;
}

static Display *OpenDisplay(void)
{
    XSetErrorHandler(IgnoreXError);
    return XOpenDisplay(NULL);
}

/* The window's title, UTF-8 (_NET_WM_NAME) before WM_NAME, cut to size - 1 bytes. */
static void WindowTitle(Display *display, Window window, char *text, int size)
{
    Atom type;
    int format;
    unsigned long count, after;
    unsigned char *data = NULL;
    char *name = NULL;

    if (size <= 0)
        return;
    text[0] = 0;
    if (XGetWindowProperty(display, window, XInternAtom(display, "_NET_WM_NAME", False), 0, 4096,
            False, XInternAtom(display, "UTF8_STRING", False), &type, &format, &count, &after,
            &data) == Success && data != NULL && count > 0)
    {
        strncat(text, (char *)data, size - 1);
    }
    else if (XFetchName(display, window, &name) && name != NULL)
    {
        strncat(text, name, size - 1);
    }
    if (data != NULL)
        XFree(data);
    if (name != NULL)
        XFree(name);
}

/* Calls callback for each top-level window until it returns 0. */
int EnumWindows(IECallBack callback, int lParam)
{
    Window root, parent, *children = NULL;
    unsigned int count, i;
    Display *display = OpenDisplay();

    if (display == NULL)
        return 0;
    if (XQueryTree(display, DefaultRootWindow(display), &root, &parent, &children, &count))
    {
        for (i = 0; i < count; i++)
            if (!callback((int)children[i], lParam))
                break;
    }
    if (children != NULL)
        XFree(children);
    XCloseDisplay(display);
    return 1;
}

int GetWindowText(int hwnd, char *text, int size)
{
    Display *display = OpenDisplay();

    if (size > 0)
        text[0] = 0;
    if (display == NULL)
        return 0;
    WindowTitle(display, (Window)hwnd, text, size);
    XCloseDisplay(display);
    return (int)strlen(text);
}

/* The first top-level window whose title is windowName, or 0. */
int FindWindow(const char *className, const char *windowName)
{
    Window root, parent, *children = NULL;
    unsigned int count, i;
    int found = 0;
    char title[1024];
    Display *display = OpenDisplay();

    if (display == NULL || windowName == NULL)
        return 0;
    if (XQueryTree(display, DefaultRootWindow(display), &root, &parent, &children, &count))
    {
        for (i = 0; i < count && !found; i++)
        {
            WindowTitle(display, children[i], title, sizeof(title));
            if (strcmp(title, windowName) == 0)
                found = (int)children[i];
        }
    }
    if (children != NULL)
        XFree(children);
    XCloseDisplay(display);
    return found;
}
