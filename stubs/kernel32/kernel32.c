/* Stand-in for Windows' kernel32.dll: SetThreadExecutionState keeps the state, prints each call
   and returns the previous state. The build compiles it into the output as kernel32.dll. */
#include <stdio.h>

static unsigned int state;

unsigned int SetThreadExecutionState(unsigned int flags)
{
    unsigned int previous = state;
    state = flags;
    printf("kernel32: SetThreadExecutionState(0x%08X)\n", flags);
    fflush(stdout);
    return previous;
}
