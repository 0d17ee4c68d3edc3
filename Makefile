# Builds the native stand-ins with gcc, then the solution; `make test` also runs every test under Xvfb.
NATIVE = stubs/user32/libuser32.so stubs/cpuid/libcpuid.so

build: $(NATIVE)
	dotnet build IMVCM.slnx

test: build
	mkdir -p tests/bin/registry
	MONO_IOMAP=all HOME=$(CURDIR)/tests/bin MONO_REGISTRY_PATH=$(CURDIR)/tests/bin/registry xvfb-run -a dotnet test IMVCM.slnx --no-build

stubs/user32/libuser32.so: stubs/user32/user32.c
	gcc -shared -fPIC -O2 -Wall -o $@ $< -lX11 -lpthread

stubs/cpuid/libcpuid.so: stubs/cpuid/cpuid.c
	gcc -shared -fPIC -O2 -Wall -o $@ $<

.PHONY: build test
