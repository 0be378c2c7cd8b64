<?xml version="1.0" encoding="utf-8"?>
<!-- Yevmiye defteri (journal): every entry in order, one row a line. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="edefter-ortak.xslt"/>
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/">
    <html>
      <xsl:call-template name="head"><xsl:with-param name="title">Yevmiye Defteri</xsl:with-param></xsl:call-template>
      <body>
        <xsl:call-template name="header"><xsl:with-param name="title">Yevmiye Defteri</xsl:with-param></xsl:call-template>
        <table>
          <xsl:call-template name="line-head"/>
          <xsl:for-each select="//*[local-name()='entryHeader']/*[local-name()='entryDetail']">
            <xsl:call-template name="line"/>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
