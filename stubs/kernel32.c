/* Stand-in for kernel32.dll's Sleep, the one kernel32 function the program calls. */
#include <unistd.h>

void Sleep(unsigned milliseconds)
{
    usleep(milliseconds * 1000u);
}
