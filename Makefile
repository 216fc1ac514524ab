# Builds the stand-in for the driver and the Windows calls (stubs/), then runs the tests against it
# under Mono: kernel32 imports resolve in the running process (LD_PRELOAD), user32 and advapi32 as
# libuser32.so and libadvapi32.so on LD_LIBRARY_PATH.
STUB = stubs/bin/liblpcfilter.so

$(STUB): stubs/lpcfilter.c
	mkdir -p stubs/bin
	gcc -shared -fPIC -O2 -Wall -o $@ $<
	ln -sf liblpcfilter.so stubs/bin/libuser32.so
	ln -sf liblpcfilter.so stubs/bin/libadvapi32.so

test: $(STUB)
	LD_PRELOAD=$(CURDIR)/$(STUB) LD_LIBRARY_PATH=$(CURDIR)/stubs/bin dotnet test tests

.PHONY: test
