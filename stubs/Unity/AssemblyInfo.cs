// Stand-in marker: the engine assembly stand-in; see README.
