# Builds the native stand-ins with gcc, then the solution; `make test` also runs every test under Xvfb.
NATIVE =

build: $(NATIVE)
	dotnet build IMVCM.slnx

test: build
	xvfb-run -a dotnet test IMVCM.slnx --no-build

.PHONY: build test
